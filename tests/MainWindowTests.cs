using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public sealed class MainWindowTests : UiTest
{
	[Fact]
	public void ProgramMainOpensTheWindowWithItsGridsBoundToResultStore()
	{
		AppConfig.AppContext.NNTPServers.Add(new NntpServerInfo("localhost", 119));
		IList servers = null, groups = null;
		int tabs = 0;
		Timer check = new Timer();
		check.Tick += delegate
		{
			// The window is closed a tick after it shows: a close while it is still opening is lost under Mono.
			if (Form == null)
			{
				Form = Application.OpenForms.OfType<MainForm>().FirstOrDefault(form => form.Visible);
				return;
			}
			check.Stop();
			servers = ((BindingSource)Get<DataGridView>("ServerGrid").DataSource).List;
			groups = ((BindingSource)Get<DataGridView>("GroupGrid").DataSource).List;
			tabs = Find<TabControl>(Form).TabCount;
			Form.Close();
		};
		check.Start();
		Program.Main();
		check.Dispose();
		Assert.Same(ResultStore.Servers(), servers);
		Assert.Same(ResultStore.Groups(), groups);
		Assert.Equal(3, tabs);
	}
}
