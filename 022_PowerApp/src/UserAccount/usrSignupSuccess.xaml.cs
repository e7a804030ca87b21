/*
 * Shows the sign-up success view, whose button returns the parent window to the login view.
 */
using PowerApp.UserAccount;
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.UserAccount
{
	/// <summary>
	/// Interaction logic for usrSignupSuccess.xaml
	/// </summary>
	public partial class usrSignupSuccess : UserControl
	{
		private frmUserAccount mParent;

		public usrSignupSuccess(frmUserAccount p)
		{
			InitializeComponent();
			mParent = p;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			mParent.Switch("Login");
		}


	}
}
