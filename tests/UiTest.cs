/*
 * The base of the tests: each test gets an empty settings file and a timer that answers every
 * modal window, so nothing waits for a click. Message box texts are kept in Boxes and answered
 * with Answer; other dialogs are handed to OnDialog once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class UiTest : IDisposable
{
	private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
	protected readonly List<string> Boxes = new List<string>();
	protected DialogResult Answer = DialogResult.Yes;
	protected Action<Form> OnDialog = dialog => dialog.Close();
	protected MainForm Form;
	private readonly HashSet<Form> handed = new HashSet<Form>();
	private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

	static UiTest()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "email-extractor-tests"));
	}

	protected UiTest()
	{
		File.Delete(AppConfig.FileName);
		AppConfig.AppContext = new AppConfig();
		// ResultStore's lists outlive a window: each test gets new ones, so no closed window's grid hears of them.
		foreach (FieldInfo list in typeof(ResultStore).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			list.SetValue(null, Activator.CreateInstance(list.FieldType));
		timer.Interval = 50;
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && handed.Add(form)).ToList())
			{
				FieldInfo text = form.GetType().GetField("msgbox_text", Any);
				if (text == null)
				{
					// Posted, so that a box the dialog opens is answered by a later tick.
					form.BeginInvoke(new Action(() => OnDialog(form)));
					continue;
				}
				Boxes.Add((string)text.GetValue(form));
				form.DialogResult = Answer;
			}
		};
		timer.Start();
	}

	public virtual void Dispose()
	{
		timer.Dispose();
		foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			form.Dispose();
	}

	protected MainForm Open()
	{
		Form = new MainForm();
		Form.Show();
		Application.DoEvents();
		return Form;
	}

	protected ToolStripItem Menu(string text)
	{
		return Form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(menu => menu.DropDownItems.Cast<ToolStripItem>()).First(item => item.Text == text);
	}

	protected T Get<T>(string field)
	{
		return Get<T>(Form, field);
	}

	protected static T Get<T>(object owner, string field)
	{
		return (T)owner.GetType().GetField(field, Any).GetValue(owner);
	}

	/// <summary>Raises the Click event of a control or menu item, as a click of the user does.</summary>
	protected static void Click(object item)
	{
		item.GetType().GetMethod("OnClick", Any, null, new[] { typeof(EventArgs) }, null).Invoke(item, new object[] { EventArgs.Empty });
	}

	protected void Click(string field)
	{
		Click(Get<object>(field));
	}

	protected static void MouseDown(DataGridView grid, int row, int column, MouseButtons button)
	{
		Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
		MouseEventArgs e = new MouseEventArgs(button, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
		grid.GetType().GetMethod("OnMouseDown", Any).Invoke(grid, new object[] { e });
	}

	protected static void Pump(Func<bool> until)
	{
		DateTime end = DateTime.Now.AddSeconds(60);
		while (!until())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Application.DoEvents();
			Thread.Sleep(10);
		}
	}

	protected static T Find<T>(Control parent) where T : Control
	{
		return Descendants(parent).OfType<T>().FirstOrDefault();
	}

	private static IEnumerable<Control> Descendants(Control parent)
	{
		return parent.Controls.Cast<Control>().SelectMany(control => new[] { control }.Concat(Descendants(control)));
	}
}
