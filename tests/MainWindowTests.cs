using System.Windows.Forms;
using Xunit;

public sealed class MainWindowTests : UiTest
{
	[Fact]
	public void ProgramMainOpensTheWindowWithItsGridsBoundToResultStore()
	{
		bool seen = false;
		Timer check = new Timer();
		check.Tick += delegate
		{
			if (Application.OpenForms.Count == 0 || !Application.OpenForms[0].Visible)
				return;
			check.Stop();
			Form = (MainForm)Application.OpenForms[0];
			Assert.Same(ResultStore.Servers(), ((BindingSource)Get<DataGridView>("EmailGrid").DataSource).List);
			Assert.Same(ResultStore.Groups(), ((BindingSource)Get<DataGridView>("GroupGrid").DataSource).List);
			Assert.Equal(3, Find<TabControl>(Form).TabCount);
			seen = true;
			Form.Close();
		};
		check.Start();
		Program.Main();
		Assert.True(seen);
	}
}
