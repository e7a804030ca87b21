/*
 * Collects the sign-up form fields and checks them in a fixed order, showing only the first
 * failure, then posts them to the sign-up endpoint. An empty reply body counts as success and
 * switches the parent to the success view; any other body or any exception shows a dialog.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PowerApp.UserAccount
{
	/// <summary>
	/// Interaction logic for usrSignup.xaml
	/// </summary>
	public partial class usrSignup : UserControl
	{
		private frmUserAccount mParent;

		public usrSignup(frmUserAccount p )
		{
			InitializeComponent();
			mParent = p;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Closes the whole parent window, not just this view.
			mParent.Close();
		}

		private async void signUpBtn_Click_Async(object sender, RoutedEventArgs e)
		{
			string firstName = txtFirstName.Text.Trim();
			string lastName = txtLastName.Text.Trim();
			string email = txtEmail.Text.Trim();
			string password = txtPassword.Password.Trim();
			string confirmPassword = txtConfirmPassword.Password.Trim();

			Boolean isEmailValid = verifyEmailFormat(email);

			signUpError.Text = "";

			// The checks stop at the first failure, so an empty last name together with a bad
			// email shows only the last-name message.
			if (String.IsNullOrEmpty(firstName))
			{
				signUpError.Text = "Invalid first name.";
			}
			else if (String.IsNullOrEmpty(lastName))
			{
				signUpError.Text = "Invalid last name.";
			}
			else if (isEmailValid == false)
			{
				signUpError.Text = "Invalid email format.";
			}
			else if (String.IsNullOrEmpty(password))
			{
				signUpError.Text = "Invalid password.";
			}
			else if (password.Length < 8)
			{
				// Length is measured after trimming, so " pass123 " becomes "pass123" (7
				// characters) and is rejected.
				signUpError.Text = "Password must be atleast 8 characters.";
			}
			else if (password != confirmPassword)
			{
				signUpError.Text = "Password does not match.";
			}
			else
			{
				SplashScreen splash = null;
				try
				{
					splash = new SplashScreen();
					splash.splashScreenLabel.Content = "Creating account...Please wait...";
					splash.Show();

					HttpClient client = new HttpClient();

					// Names are sent untrimmed from the text boxes, while the checks above used
					// trimmed copies.
					var values = new Dictionary<string, string>
					{
					   { "firstname", txtFirstName.Text },
					   { "lastname", txtLastName.Text },
					   { "email", email },
					   { "userpassword", password },
					   { "userpassword_confirmation", confirmPassword }
					};

					var content = new FormUrlEncodedContent(values);
					HttpResponseMessage response = await client.PostAsync("https://accounts.example/api/v1/user/signup", content);
					var responseString = await response.Content.ReadAsStringAsync();

					// Only an empty body counts as success; the HTTP status code is not checked.
					if (responseString == "")
					{
						splash.Close();
						signUpError.Text = "";
						mParent.Switch("SignupSuccess");
					}
					else
					{
						splash.Close();
						System.Windows.MessageBox.Show("Something went wrong. Please try again or contact system administrator for more info.", "System Message");
					}
				}
				catch (Exception)
				{
					// The exception may occur before the splash is created, hence the null check.
					if (splash != null)
					{
						splash.Close();
					}
					System.Windows.MessageBox.Show("Failed to sign up. Please check your internet connection and try it again.", "System Message");
				}
			}
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			
		}

		private void Hyperlink_RequestNavigate_1(object sender, RequestNavigateEventArgs e)
		{
			switch (e.Uri.ToString())
			{
				case "Terms":

					break;
			}
		}

		/// <summary>
		/// Returns true only when the parsed address equals the input exactly, as in the login
		/// view.
		/// </summary>
		bool verifyEmailFormat(string email)
		{
			try
			{
				System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(email);

				return (m.Address == email);
			}
			catch
			{
				return false;
			}
		}
	}
}
