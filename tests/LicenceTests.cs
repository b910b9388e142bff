/*
 * Exercises the licence paths of the main window and the registration form: saving found
 * addresses, checks on the activation fields, and the License menu. The constructor's OnDialog
 * keeps the last modal dialog the base timer hands over and then closes it, so each test can
 * assert the dialog's type after the click that should open it.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

public sealed class LicenceTests : UiTest
{
	private Form opened;

	public LicenceTests()
	{
		OnDialog = dialog =>
		{
			opened = dialog;
			dialog.Close();
		};
	}

	[Fact]
	public void SavingNeedsAddressesAndThenARegistration()
	{
		Open();
		Click("saveEmailsButton");
		Assert.Equal("All email address list is empty.", Boxes.Single());
		// One entry is enough to get past the empty-list box, even a default one, and the second
		// click opens the registration dialog instead.
		ResultStore.NntpEmails().Add(new EmailExtractor.EmailEntry());
		Click("saveEmailsButton");
		Assert.IsType<RegistrationForm>(opened);
	}

	[Fact]
	public void ActivationChecksTheFormAndRegistersNothingHere()
	{
		RegistrationForm form = new RegistrationForm();
		form.Show();
		Button activate = Get<Button>(form, "btnAvtive");
		Click(activate);
		Get<TextBox>(form, "txtUserID").Text = "user@example.org";
		Get<TextBox>(form, "txtKey1").Text = "AB12";
		Get<TextBox>(form, "txtKey2").Text = "CD34";
		Click(activate);
		// Each refused click adds one box: the first for the empty user field, the second because
		// txtDefaultKey is still empty while the other two key boxes are filled.
		Assert.Equal(new[] { "Please enter your email address.", "Please enter the full activation key." }, Boxes);
		Get<TextBox>(form, "txtDefaultKey").Text = "EF56";
		Click(activate);
		Assert.IsType<ActivationForm>(opened);
		Assert.False(ActivationChecker.IsRegistered());
	}

	[Fact]
	public void LicenseMenuShowsTheCopyUnregisteredAndOpensRegistration()
	{
		Open();
		string text = null;
		OnDialog = dialog =>
		{
			if (dialog is LicenseDialog)
			{
				text = Find<Label>(dialog).Text;
				Find<Button>(dialog).PerformClick();
				dialog.Close();
			}
			else
			{
				opened = dialog;
				dialog.Close();
			}
		};
		Click(Menu("&License"));
		Assert.Equal("This copy is not registered.", text);
		Assert.IsType<RegistrationForm>(opened);
	}
}
