/*
 * Signs a user in against a web account endpoint, either with the form's email and password or
 * with a saved access token, then registers this machine's product data and copies the returned
 * license fields onto the parent window. The click handler validates input, shows a splash screen,
 * posts the credentials, saves any returned token to an XML file, and calls initializeUserProduct.
 * If that reply reports a deactivation count above zero, DeactivateProductLicense checks the local
 * license text and reports the status back; a "true" reply ends the process after the user
 * confirms. The comma-separated roles from the logon reply enable or disable the parent's upload
 * button. logOnAccesstoken repeats this sequence without UI and returns a bool, while the network
 * helpers return the text "false" when a request throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

using System.Net.Http;
using Newtonsoft.Json;
using System.Xml.Serialization;


namespace PowerApp.UserAccount
{
	/// <summary>
	/// Interaction logic for usrLogin.xaml
	/// </summary>
	public partial class usrLogin : UserControl
	{
		/// <summary>
		/// Parent window that holds session and license state; every success path writes into it,
		/// and Switch changes which view it shows.
		/// </summary>
		private frmUserAccount mParent;
		/// <summary>
		/// Starts true and is cleared by DeactivateProductLicense when the local license check
		/// fails; while it is true, the deactivation status is reported to the server.
		/// </summary>
		private Boolean isValid = true;

		public usrLogin( frmUserAccount p )
		{
			InitializeComponent();
			mParent = p;
		}

		/// <summary>
		/// Reply of the latest email logon; it is reset to null before each parse, so a failed
		/// parse leaves it null.
		/// </summary>
		public PostbackMessage postbackMessage{get; set;}
		public PostbackMessageAccesstoken postbackMessageAccesstoken { get; set; }
		public string email{get; set;}
		public string password{get; set;}

		/// <summary>
		/// JSON shape of the logon reply; roles holds comma-separated role ids that are split in
		/// the handlers below.
		/// </summary>
		public class PostbackMessage 
		{
			public bool status {get;set;}
			public string error { get; set; }
			public string userid { get; set; }
			public string displayname { get; set; }
			public string accesstoken { get; set; }
            public string roles { get; set; }
        }

		/// <summary>
		/// Shape of the token logon reply, which has no access token field.
		/// </summary>
		public class PostbackMessageAccesstoken
		{
			public bool status {get;set;}
			public string error { get; set; }
			public string userid { get; set; }
			public string displayname { get; set; }
			public string roles { get; set; }
		}

		/// <summary>
		/// Reply of the initializeuserproduct request; its license fields are copied onto the
		/// parent, and a deactivationcount above zero starts deactivation.
		/// </summary>
		public class PutbackMessage 
		{
			public bool status {get;set;}
			public string error { get; set; }
			public string licensekey { get; set; }
			public string type { get; set; }
			public int activationrequest { get; set; }
			public int requestStatus { get; set; }
			public int activationstatus { get; set; }
			public int deactivationcount { get; set; }
		}

		private async void logOnBtn_Click_Async(object sender, RoutedEventArgs e)
		{
			// Both inputs are trimmed, so leading and trailing spaces in the password are not
			// sent.
			String email = txtEmail.Text.Trim();
			String password = txtPassword.Password.Trim();

			Boolean isEmailValid = verifyEmailFormat(email);
			// A bad email or an empty password gets the same inline message, and the server is not
			// contacted.
			if (isEmailValid == true && !String.IsNullOrEmpty(password))
			{
				logOnError.Text = "";

				// The splash is closed before every message box or view switch below.
				SplashScreen splash = new SplashScreen();
				splash.splashScreenLabel.Content = "Logging in...Please wait...";
				splash.Show();

				string postResponseString = await logOnEmail(email, password);

				// "false" is the value logOnEmail returns when the request throws, so it is shown
				// as a connection failure.
				if(postResponseString != "false")
				{
					postbackMessage = null;
					// Malformed JSON leaves postbackMessage null, which leads to the inline
					// invalid-credentials message.
					try { postbackMessage = JsonConvert.DeserializeObject<PostbackMessage>(postResponseString.ToString()); } catch (JsonException) { }

					// The token is stored as soon as one is present, before the status and error
					// checks below.
					if (postbackMessage != null && !string.IsNullOrEmpty(postbackMessage.accesstoken))
					{
						mParent.accesstoken = postbackMessage.accesstoken;
						rememberUser(postbackMessage.accesstoken);
					}

					// All four conditions must hold; otherwise the failure is shown inline as bad
					// credentials rather than in a dialog.
					if (postbackMessage != null && postbackMessage.status == true && String.IsNullOrEmpty(postbackMessage.error) && !String.IsNullOrEmpty(postbackMessage.userid) && !String.IsNullOrEmpty(postbackMessage.accesstoken))
					{
						mParent.displayName = postbackMessage.displayname;
						mParent.userID = postbackMessage.userid;

						//USER ACCOUNT DATA
						//SEND RECORD TO SERVER FOR UPDATE

						//GET SET USER DATA BASED ON THE RESPONSE FROM SERVER
						string putResponseString = await initializeUserProduct(postbackMessage.userid.ToString());

						if(putResponseString != "false" )
						{
							PutbackMessage putbackMessage = null;
							try { putbackMessage = JsonConvert.DeserializeObject<PutbackMessage>(putResponseString); } catch (JsonException) { }

							// A false status, a non-empty error, or an unparsable body leads to
							// the generic dialog.
							if(putbackMessage != null && putbackMessage.status == true && string.IsNullOrEmpty(putbackMessage.error))
							{
								mParent.licensekey = putbackMessage.licensekey;
								mParent.activationRequest = putbackMessage.activationrequest;
								mParent.requestStatus = putbackMessage.requestStatus;
								mParent.activationStatus = putbackMessage.activationstatus;

								// For example, a count of 1 runs deactivation; only an exact
								// "true" reply leads to the restart prompt, and any other reply
								// lets the login continue.
								if(putbackMessage.deactivationcount > 0)
								{
									string deactivationProcess = await DeactivateProductLicense(putbackMessage.licensekey);

									if (deactivationProcess == "true")
									{
										MessageBoxResult result = MessageBox.Show("Product license updated. Restart is required.", "License Update", MessageBoxButton.OK);

										if (result == MessageBoxResult.OK)
										{
											Environment.Exit(1);
										}
									}
								}

                                // A missing or empty roles value leaves the upload button as it
                                // was.
                                if (!string.IsNullOrEmpty(postbackMessage.roles))
                                {
                                    char[] spearator = new char[] { ',' };
                                    // Entries are not trimmed, so "3,7" gives ["3","7"] and
                                    // enables upload, but "3, 7" gives " 7", which does not match.
                                    string[] roleList = postbackMessage.roles.Split(spearator);

                                    //Role 12 is Admin and 7 is Engineer
                                    if (roleList.Contains("7") || roleList.Contains("12"))
                                    {
                                        mParent.EnableUploadButton();
                                    }
                                    else
                                    {
                                        mParent.DisableUploadButton();
                                    }
                                }

								splash.Close();
								// The view switches only after the license fields and roles are
								// applied.
								mParent.Switch("Main");
							}
							else
							{
								splash.Close();
								System.Windows.MessageBox.Show("Something went wrong. Please try it again or contact system administrator for more info.", "System Message");
							}
						}
						else
						{
							splash.Close();
							System.Windows.MessageBox.Show("Failed to login. Please check your internet connection and try it again.", "System Message");
						}
					}
					else
					{
						splash.Close();
						logOnError.Text = "Invalid email or password.";
					}
				}
				else
				{
					splash.Close();
					System.Windows.MessageBox.Show("Failed to login. Please check your internet connection and try it again.", "System Message");
				}
			}
			else
			{
				logOnError.Text = "Invalid email or password.";
			}
		}

		/// <summary>
		/// Posts the logon objective and credentials as form fields and returns the raw body
		/// whatever the HTTP status; any exception, including a network failure, yields "false".
		/// </summary>
		private async Task<string> logOnEmail(string email, string password)
		{
			try
			{
				HttpClient client = new HttpClient();
				//Add API Access ID for authentication purposes
				client.DefaultRequestHeaders.Add("grlapiaccesstoken", "YOUR_API_ACCESS_TOKEN");
				var postValues = new Dictionary<string, string>
				{
				   { "objective", "logon" },
				   { "username", email },
				   { "password", password }
				};
				var postContent = new FormUrlEncodedContent(postValues);
				HttpResponseMessage postResponse = await client.PostAsync("https://accounts.example/api/endpoint/", postContent);
				var postResponseString = await postResponse.Content.ReadAsStringAsync();

				client.Dispose();
				return postResponseString;
			}
			catch (Exception e)
			{
				return "false";
			}
		}

		/// <summary>
		/// Runs the same sequence as the click handler from a stored token, without splash or
		/// messages; it returns true only when both server replies report success, and false on any
		/// exception.
		/// </summary>
		public async Task<Boolean> logOnAccesstoken(string accesstoken)
		{
			try
			{
				HttpClient client = new HttpClient();
				//Add API Access ID for authentication purposes
				client.DefaultRequestHeaders.Add("grlapiaccesstoken", "YOUR_API_ACCESS_TOKEN");
				var postValues = new Dictionary<string, string>
				{
					{ "objective", "logonaccesstoken" },
				   { "accesstoken", accesstoken }
				};

				var postContent = new FormUrlEncodedContent(postValues);
				HttpResponseMessage postResponse = await client.PostAsync("https://accounts.example/api/endpoint/", postContent);
				var postResponseString = await postResponse.Content.ReadAsStringAsync();
				
				client.Dispose();

				// A null or malformed reply makes the member access below throw, and the catch
				// returns false.
				postbackMessageAccesstoken = JsonConvert.DeserializeObject<PostbackMessageAccesstoken>(postResponseString.ToString());

				if (postbackMessageAccesstoken.status == true && String.IsNullOrEmpty(postbackMessageAccesstoken.error) && !String.IsNullOrEmpty(postbackMessageAccesstoken.userid))
				{
					mParent.displayName = postbackMessageAccesstoken.displayname;
					mParent.userID = postbackMessageAccesstoken.userid;

					//USER ACCOUNT DATA
					//SEND RECORD TO SERVER FOR UPDATE

					//GET SET USER DATA BASED ON THE RESPONSE FROM SERVER
					string putResponseString = await initializeUserProduct(postbackMessageAccesstoken.userid.ToString());

					// If initializeUserProduct returned "false", this parse throws and the catch
					// returns false.
					PutbackMessage putbackMessage = JsonConvert.DeserializeObject<PutbackMessage>(putResponseString);

					if (putbackMessage.status == true && string.IsNullOrEmpty(putbackMessage.error))
					{
						mParent.licensekey = putbackMessage.licensekey;
						mParent.activationRequest = putbackMessage.activationrequest;
						mParent.requestStatus = putbackMessage.requestStatus;
						mParent.activationStatus = putbackMessage.activationstatus;

						if (putbackMessage.deactivationcount > 0)
						{
							string deactivationProcess = await DeactivateProductLicense(putbackMessage.licensekey);

							if (deactivationProcess == "true")
							{
								MessageBoxResult result = MessageBox.Show("Product license updated. Restart is required.", "License Update", MessageBoxButton.OK);

								if (result == MessageBoxResult.OK)
								{
									Environment.Exit(1);
									return false;
								}
							}
						}

                        if (!string.IsNullOrEmpty(postbackMessageAccesstoken.roles))
                        {
                            char[] spearator = new char[] { ',' };
                            string[] roleList = postbackMessageAccesstoken.roles.Split(spearator);

                            //Role 12 is Admin and 7 is Engineer
                            if (roleList.Contains("7") || roleList.Contains("12"))
                            {
                                mParent.EnableUploadButton();
                            }
                            else
                            {
                                mParent.DisableUploadButton();
                            }
                        }
                        
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			catch (Exception e)
			{
				return false;
			}
		}

		/// <summary>
		/// Refreshes the parent's license info, then sends the machine and product identifiers with
		/// PUT; it returns the response body, or "false" on any exception.
		/// </summary>
		private async Task<string> initializeUserProduct(string userID)
		{
			try
			{
				//UPDATE USER DATA RECORD
				mParent.UpdateLicenseInfo();

				HttpClient client = new HttpClient();
				//Add API Access ID for authentication purposes
				client.DefaultRequestHeaders.Add("grlapiaccesstoken", "YOUR_API_ACCESS_TOKEN");
				// The "status" field carries the parent's licenseType.
				var putValues = new Dictionary<string, string>
				{
				   { "objective", "initializeuserproduct" },
				   { "userid", userID },
				   { "productid", mParent.productID },
				   { "hostid", mParent.hostID },
				   { "systemname", mParent.systemName },
				   { "pcserial", mParent.strMyPCSerialNum },
				   { "systemid", mParent.systemID },
				   { "status", mParent.licenseType },
				};
				var putContent = new FormUrlEncodedContent(putValues);
				HttpResponseMessage putResponse = await client.PutAsync("https://accounts.example/api/endpoint/", putContent);
				var putResponseString = await putResponse.Content.ReadAsStringAsync();

				client.Dispose();
				return putResponseString;

			}
			catch (Exception e)
			{
				return "false";
			}
		}

		/// <summary>
		/// Passes the key to the parent's ActivateProductLicense and parses the text it returns;
		/// the deactivation status is posted only if that text does not mark the license invalid.
		/// It returns the server body, or "false" when the license is invalid or the request
		/// throws.
		/// </summary>
		async Task<string> DeactivateProductLicense(string licensekey)
		{
			string deactivationProcess = mParent.ActivateProductLicense(licensekey);
			// An empty result or this exact message marks the license invalid, and the later lines
			// are skipped.
			if (string.IsNullOrEmpty(deactivationProcess) || deactivationProcess == "Not a valid license key (NE0001)")
			{
				isValid = false;
			}
			else
			{
				char[] delimiterChars = { ':', '\n' };

				// Splitting on ':' and newline and then trimming turns "Name: Invalid License"
				// into ["Name","Invalid License"], so the entry after the product name holds its
				// status.
				List<string> response = deactivationProcess.Trim().Split(delimiterChars).Select(n => n.Trim()).ToList();

				// If the product name entry is absent, the license is treated as invalid.
				if (response.Contains("BRIVATRA Power Suite Pro"))
				{
					int i;
					for (i = 0; i < response.Count; i++)
					{
						// Only "Invalid License" directly after the product name clears isValid;
						// any other status leaves it as it was.
						if (response[i] == "BRIVATRA Power Suite Pro" && response[i + 1] == "Invalid License")
						{
							isValid = false;
							break;
						}
					}
				}
				else
				{
					isValid = false;
				}
			}

			if (isValid)
			{
				//UPDATE USER DATA RECORD
				mParent.UpdateLicenseInfo();

				try
				{
					HttpClient client = new HttpClient();
					//Add API Access ID for authentication purposes
					client.DefaultRequestHeaders.Add("grlapiaccesstoken", "YOUR_API_ACCESS_TOKEN");
					var postValues = new Dictionary<string, string>
					{
					   { "objective", "updatedeactivationstatus" },
					   { "userid", mParent.userID },
					   { "pcserial", mParent.strMyPCSerialNum },
					   { "hostid", mParent.hostID },
					   { "status", mParent.licenseType }
					};
					var postContent = new FormUrlEncodedContent(postValues);
					HttpResponseMessage postResponse = await client.PostAsync("https://accounts.example/api/endpoint/", postContent);
					var postResponseString = await postResponse.Content.ReadAsStringAsync();

					client.Dispose();
					return postResponseString;
                    
				}
				catch (Exception e)
				{
					return "false";
					
				}
			}
			else
			{
				return "false";
			}
		}

		/// <summary>
		/// A link whose URI is "Signup" switches the parent to the signup view; other URIs do
		/// nothing.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			switch (e.Uri.ToString())
			{
				case "Signup":
					mParent.Switch("Signup");
					break;
			}
		}

		/// <summary>
		/// Serializes a RememberUser holding the token to PowerAppUserAccount.xml in the startup
		/// folder; an existing file is left untouched, so the first saved token stays.
		/// </summary>
		private void rememberUser(string accesstoken)
		{
			frmUserAccount.RememberUser user = new frmUserAccount.RememberUser();
			user.accesstoken = accesstoken;

			//path and file directory
			string myDoc = System.Windows.Forms.Application.StartupPath + "\\PowerAppUserAccount.xml";

			//Check if XML file exist
			if (!File.Exists(myDoc))
			{
				using (StreamWriter writer = new StreamWriter(myDoc))
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(frmUserAccount.RememberUser));
					xmlSerializer.Serialize(writer, user);
					writer.Close();
				}
			}
		}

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
