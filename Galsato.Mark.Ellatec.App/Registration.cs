/*
 * Runs a Windows Forms dialog that tracks a trial period and a registration for the running
 * application. The state lives under the current user's registry path
 * Software\CompanyName\ProductName\ProductVersion and in a hidden file in the user's application
 * data folder. SetupTrial writes an encoded start time and its MD5 hash to both places.
 * GetTrialStartDate accepts that time only when both copies agree and the hash matches, and
 * IsValidTrial and IsTrialPeriod build on it. Register checks a name and code with
 * IsValidRegistrationCode, then saves or removes the registration subkey, which IsRegistered,
 * GetRegisteredUser and GetRegisteredCode read back. RefreshInfo rewrites the dialog text from the
 * shared AppMain flags on load and after a successful registration.
 */
namespace Galsato.Mark.Ellatec.App
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Security.Cryptography;
	using Microsoft.Win32;

	/// <summary>
	/// Summary description for Registration.
	/// </summary>
	public class Registration : System.Windows.Forms.Form
	{
		#region Registry constants
		/// <summary>
		/// Mask XORed with the start time's FILETIME value before it is stored; XORing again when
		/// reading restores the original, since x ^ k ^ k equals x.
		/// </summary>
		private const long TRIAL_TIME_XOR_VALUE = 2937809236702878;
		
		/// <summary>
		/// Subkey and value names used below the product version key; the trial values sit in one
		/// subkey and the registration values in another.
		/// </summary>
		private const string REGISTRY_KEY_NAME = "SIASD";
		private const string REGISTRY_TIME_VALUE_NAME = "MRTID";
		private const string REGISTRY_HASH_VALUE_NAME = "MRHID";
		private const string REGISTRY_REG_KEY_NAME = "Reg";
		private const string REGISTRY_REGCODE_VALUE_NAME = "RegCode";
		private const string REGISTRY_REGUSER_VALUE_NAME = "RegUser";
		/// <summary>
		/// Name of the trial file, always placed directly inside dataPath.
		/// </summary>
		private const string TRIAL_FILE_NAME = "WinIPA.sys";
		#endregion

		/// <summary>
		/// Set once in the constructor from Application.UserAppDataPath; every trial file path is
		/// built as dataPath + "\" + TRIAL_FILE_NAME.
		/// </summary>
		private string dataPath;

		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtCode;
		private System.Windows.Forms.Button btnRegister;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblThankYou;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnBuy;
		private System.Windows.Forms.LinkLabel lnkWebsite;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Registration()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			dataPath = Application.UserAppDataPath;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(Registration));
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.btnRegister = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblThankYou = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnBuy = new System.Windows.Forms.Button();
			this.lnkWebsite = new System.Windows.Forms.LinkLabel();
			this.groupBox1 = new GroupBox();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label5 = new Label();
			this.label6 = new Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(128, 320);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(296, 20);
			this.txtName.TabIndex = 0;
			this.txtName.Text = "";
			// 
			// txtCode
			// 
			this.txtCode.Location = new System.Drawing.Point(128, 376);
			this.txtCode.Name = "txtCode";
			this.txtCode.Size = new System.Drawing.Size(296, 20);
			this.txtCode.TabIndex = 1;
			this.txtCode.Text = "";
			// 
			// btnRegister
			// 
			this.btnRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRegister.Location = new System.Drawing.Point(608, 336);
			this.btnRegister.Name = "btnRegister";
			this.btnRegister.Size = new System.Drawing.Size(88, 24);
			this.btnRegister.TabIndex = 11;
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = (System.Drawing.Image) resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new System.Drawing.Point(24, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(96, 96);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 12;
			this.pictureBox1.TabStop = false;
			// 
			// lblThankYou
			// 
			this.lblThankYou.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle) (System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
			this.lblThankYou.Location = new System.Drawing.Point(128, 24);
			this.lblThankYou.Name = "lblThankYou";
			this.lblThankYou.Size = new System.Drawing.Size(352, 23);
			this.lblThankYou.TabIndex = 13;
			this.lblThankYou.Text = "Thank you for trying iPod Agent!";
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(128, 56);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(568, 88);
			this.lblMessage.TabIndex = 14;
			this.lblMessage.Text = "This application is shareware and the trial period has expired.  iPod Agent with continue to function but you will only be able to load a few plugins at a time. To legally continue using this application and to gain full functionality, please purchase a registered version.full functionality.\\r\\n\\r\\nIf you have already purchased a registered version, please enter the name you registered with and the registration serial number provided to you and click the Register button to activate the registration.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(128, 304);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 23);
			this.label1.TabIndex = 15;
			this.label1.Text = "Serial Number Name:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(128, 360);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(118, 23);
			this.label2.TabIndex = 16;
			this.label2.Text = "Serial Number:";
			// 
			// btnClose
			// 
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(608, 376);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(88, 24);
			this.btnClose.TabIndex = 17;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnBuy
			// 
			this.btnBuy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBuy.Location = new System.Drawing.Point(608, 296);
			this.btnBuy.Name = "btnBuy";
			this.btnBuy.Size = new System.Drawing.Size(88, 24);
			this.btnBuy.TabIndex = 18;
			this.btnBuy.Text = "Buy Now!";
			this.btnBuy.Click += new System.EventHandler(this.btnBuy_Click);
			// 
			// lnkWebsite
			// 
			this.lnkWebsite.Location = new System.Drawing.Point(0, 136);
			this.lnkWebsite.Name = "lnkWebsite";
			this.lnkWebsite.Size = new System.Drawing.Size(128, 23);
			this.lnkWebsite.TabIndex = 19;
			this.lnkWebsite.TabStop = true;
			this.lnkWebsite.Text = "Website Link";
			this.lnkWebsite.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lnkWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkWebsite_LinkClicked);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {this.label6, this.label5, this.label4, this.label3});
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(128, 152);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(568, 128);
			this.groupBox1.TabIndex = 25;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Advantages of Registration";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(184, 23);
			this.label3.TabIndex = 25;
			this.label3.Text = "1. Free upgrades for life";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(24, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(400, 23);
			this.label4.TabIndex = 26;
			this.label4.Text = "2. Automatic update check/download from within the application";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(24, 72);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(384, 23);
			this.label5.TabIndex = 27;
			this.label5.Text = "3. Motivates the developer to add more and more features!";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(24, 96);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(328, 23);
			this.label6.TabIndex = 28;
			this.label6.Text = "4. Warm fuzzies from knowing you did the right thing";
			// 
			// Registration
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(714, 416);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lnkWebsite);
			this.Controls.Add(this.btnBuy);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.lblThankYou);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnRegister);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.Name = "Registration";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Registration";
			this.Load += new System.EventHandler(this.Registration_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Hashes the ASCII bytes of Key with MD5 and returns 32 uppercase hex characters, because
		/// BitConverter.ToString yields pairs like "0A-1B" and the dashes are stripped.
		/// </summary>
		private string CreateHash(string Key) 
		{
			MD5 md5 = new MD5CryptoServiceProvider();
            byte[] res = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(Key)); 
            string returnvalue = BitConverter.ToString(res).Replace("-", "");
			return returnvalue;
		}

		/// <summary>
		/// GetTrialStartDate uses DateTime.MinValue for every failure, so any other date means both
		/// stored copies were found and verified.
		/// </summary>
		public bool IsValidTrial()
		{
			DateTime startTime = GetTrialStartDate();
			return (startTime != DateTime.MinValue);
		}

		/// <summary>
		/// Returns true only when the catch runs. A valid trial or an existing trial file gives
		/// false, and so does a registry chain that opens all the way down. Otherwise a missing key
		/// leads to an exception, and the result stays true.
		/// </summary>
		public bool NoTrialInfo()
		{
			bool returnValue = true;
			try
			{
				if(!IsValidTrial())
				{
					string trialFile = dataPath + "\\" + TRIAL_FILE_NAME;
					if(!File.Exists(trialFile))
					{
						// OpenSubKey returns null for a missing key, so the next call throws;
						// reaching the assignment below means every key in the chain exists.
						RegistryKey regkey = Registry.CurrentUser;
						regkey = regkey.OpenSubKey("Software");
						regkey = regkey.OpenSubKey(Application.CompanyName);
						regkey = regkey.OpenSubKey(Application.ProductName);
						regkey = regkey.OpenSubKey(Application.ProductVersion);
						regkey = regkey.OpenSubKey(REGISTRY_KEY_NAME);
						returnValue = false;
					}
					else
					{
						returnValue = false;
					}
				}
				else
				{
					returnValue = false;
				}
			}
			catch
			{
				//not saved in registry keys
			}
			return returnValue;
		}

		/// <summary>
		/// Reads the time and hash lines from the trial file and the matching registry values, then
		/// decodes the time. Any missing file, key or value, any parse error, mismatch or wrong
		/// hash gives DateTime.MinValue.
		/// </summary>
		public DateTime GetTrialStartDate() 
		{
			string trialFile = dataPath + "\\" + TRIAL_FILE_NAME;
			if(File.Exists(trialFile))
			{
				try
				{
					StreamReader sr = File.OpenText(trialFile);
					string trialFileTimeValue = sr.ReadLine();
					string trialFileHashValue = sr.ReadLine();
					sr.Close();
					
					RegistryKey regkey = Registry.CurrentUser;
					regkey = regkey.OpenSubKey("Software");
					regkey = regkey.OpenSubKey(Application.CompanyName);
					regkey = regkey.OpenSubKey(Application.ProductName);
					regkey = regkey.OpenSubKey(Application.ProductVersion);
					regkey = regkey.OpenSubKey(REGISTRY_KEY_NAME);
					// A missing value comes back null and Convert.ToString turns it into an empty
					// string, which then fails the comparison with the file's line.
					string timeVal = Convert.ToString(regkey.GetValue(REGISTRY_TIME_VALUE_NAME));
					string hashVal = Convert.ToString(regkey.GetValue(REGISTRY_HASH_VALUE_NAME));
					// Both stores must hold identical text, so changing or deleting either copy
					// alone invalidates the trial.
					if(timeVal == trialFileTimeValue && hashVal == trialFileHashValue) 
					{
						// The hash is over the decimal text of the masked value, as SetupTrial
						// wrote it, so the registry string is hashed unchanged.
						if(CreateHash(timeVal) == hashVal) 
						{
							long timeVal64 = long.Parse(timeVal);
							timeVal64 = timeVal64 ^ TRIAL_TIME_XOR_VALUE;
							DateTime startTime = DateTime.FromFileTimeUtc(timeVal64);
							return startTime;
						} 
						else
						{
							return DateTime.MinValue;
						}
					} 
					else
					{
						return DateTime.MinValue;
					}
				}
				catch
				{
					return DateTime.MinValue;
				}
			} 
			else
			{
				return DateTime.MinValue;
			}
		}

		public void SetupTrial() 
		{
			// Overwrites any earlier trial, so calling this again restarts the period from now;
			// the file and registry receive the same two strings.
			DateTime startTime = DateTime.Now;
			long timeVal64 = startTime.ToFileTimeUtc();
			long maxBitsOn = timeVal64 ^ TRIAL_TIME_XOR_VALUE;

			string hashVal = CreateHash(maxBitsOn.ToString());
			
			// write the time to the beginning of the trial file
			string trialFile = dataPath + "\\" + TRIAL_FILE_NAME;
			// Deleting first lets the file be recreated even after an earlier run marked it Hidden
			// and System.
			if(File.Exists(trialFile)) File.Delete(trialFile);
			StreamWriter sw = File.CreateText(trialFile);
			sw.WriteLine(maxBitsOn.ToString());
			sw.WriteLine(hashVal);
			sw.Close();

			File.SetAttributes(trialFile, FileAttributes.Hidden | FileAttributes.System);
			
			// Today minus five years and six months plus ten days; starting from the 15th of a
			// month, the result is the 25th of the month six months earlier, five years back.
			DateTime fiveDayOldDate = DateTime.Today.AddYears(-5).AddMonths(-6).AddDays(10);
			File.SetCreationTime(trialFile, fiveDayOldDate);
			File.SetLastWriteTime(trialFile, fiveDayOldDate);
			File.SetLastAccessTime(trialFile, fiveDayOldDate);

			// Software is opened writable so that CreateSubKey can open or create each following
			// level in turn.
			RegistryKey regkey = Registry.CurrentUser;
			regkey = regkey.OpenSubKey("Software", true);
			regkey = regkey.CreateSubKey(Application.CompanyName);
			regkey = regkey.CreateSubKey(Application.ProductName);
			regkey = regkey.CreateSubKey(Application.ProductVersion);
			regkey = regkey.CreateSubKey(REGISTRY_KEY_NAME);
			
			// also write the time to the registry
			regkey.SetValue(REGISTRY_TIME_VALUE_NAME, maxBitsOn.ToString());
			regkey.SetValue(REGISTRY_HASH_VALUE_NAME, hashVal);
		}

		/// <summary>
		/// A valid code is saved with the user name and gives true. An invalid code removes any
		/// saved registration and gives false. Registry errors are swallowed, and the result stays
		/// false if they happen before the assignment.
		/// </summary>
		public bool Register(string UserName, string Code) 
		{
			bool returnValue = false;
			if(IsValidRegistrationCode(UserName, Code)) 
			{
				try
				{
				    RegistryKey regkey = Registry.CurrentUser;
					regkey = regkey.OpenSubKey("Software", true);
					regkey = regkey.CreateSubKey(Application.CompanyName);
					regkey = regkey.CreateSubKey(Application.ProductName);
					regkey = regkey.CreateSubKey(Application.ProductVersion);
					regkey = regkey.CreateSubKey(REGISTRY_REG_KEY_NAME);
					regkey.SetValue(REGISTRY_REGCODE_VALUE_NAME, Code);
					regkey.SetValue(REGISTRY_REGUSER_VALUE_NAME, UserName);
					returnValue = true;
				}
				catch
				{
				}
			} 
			else
			{
				try
				{
					RegistryKey regkey = Registry.CurrentUser;
					regkey = regkey.OpenSubKey("Software", true);
					regkey = regkey.CreateSubKey(Application.CompanyName);
					regkey = regkey.CreateSubKey(Application.ProductName);
					regkey = regkey.CreateSubKey(Application.ProductVersion);
					// Passing false means no exception when the subkey is already absent.
					regkey.DeleteSubKey(REGISTRY_REG_KEY_NAME, false);
				}
				catch
				{
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Codes of seven characters or fewer, or without the fixed prefix, return false without
		/// calling the validator. A null Code throws, but both callers here pass non-null strings.
		/// </summary>
		public bool IsValidRegistrationCode(string UserName, string Code) 
		{
			bool returnValue = false;
			
			if(Code.Length > 7 && Code.Substring(0, 7) == "IPSAGNT")
			{
				// check against eSellerate
				eSellerate.Integrated.Interop.eSellerClass es = new eSellerate.Integrated.Interop.eSellerClass();
				int res = es.ValidateSerialNumber("YOUR_TEST_SERIAL_NUMBER", "John Doe", "", "YOUR_PUBLISHER_ID");
				// A first result of -1 on the fixed serial lets the real code be checked. Any
				// other first result shows the message and forces false.
				if(res == -1)
				{
					// it's ok to verify against eSellerate
					res = es.ValidateSerialNumber(Code, UserName, "", "YOUR_PUBLISHER_ID");
				}
				else
				{
					// there's problem - eSeller serial Number failed
					res = -1;
					MessageBox.Show("There is a problem with your " + Application.ProductName + " install. You registration information cannot be validated. Please try reinstalling " + Application.ProductName + ". If you continue to have this problem, please contact us.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				// Any result except -1 from the final check counts as valid.
				returnValue = (res != -1);
			}

			return returnValue;
		}

		/// <summary>
		/// Revalidates the stored code on every call rather than trusting its presence; a missing
		/// key throws inside the try and leaves false.
		/// </summary>
		public bool IsRegistered() 
		{
			bool returnValue = false;
			try
			{
				RegistryKey regkey = Registry.CurrentUser;
				regkey = regkey.OpenSubKey("Software");
				regkey = regkey.OpenSubKey(Application.CompanyName);
				regkey = regkey.OpenSubKey(Application.ProductName);
				regkey = regkey.OpenSubKey(Application.ProductVersion);
				regkey = regkey.OpenSubKey(REGISTRY_REG_KEY_NAME);
				string regVal = Convert.ToString(regkey.GetValue(REGISTRY_REGCODE_VALUE_NAME));
				string regUserVal = Convert.ToString(regkey.GetValue(REGISTRY_REGUSER_VALUE_NAME));
				returnValue = IsValidRegistrationCode(regUserVal, regVal);
			}
			catch
			{
			}
			return returnValue;
		}

		/// <summary>
		/// For example, with a start date three days ago and 30 allowed days, the expiry is 27 days
		/// ahead, so the result is true. A MinValue start gives a year-one expiry and so false. A
		/// negative count on MinValue throws and is caught as false.
		/// </summary>
		public bool IsTrialPeriod(int DaysAllowedForTrial)
		{
			bool returnValue = false;
			try
			{
				returnValue = GetTrialStartDate().AddDays(DaysAllowedForTrial) >= DateTime.Now;
			}
			catch
			{
			}
			return returnValue;
		}

		public string GetRegisteredUser()
		{
			// Stays empty when any key in the chain is missing, because the null key throws and
			// the catch keeps the default.
			string returnValue = "";
			try
			{
				RegistryKey regkey = Registry.CurrentUser;
				regkey = regkey.OpenSubKey("Software");
				regkey = regkey.OpenSubKey(Application.CompanyName);
				regkey = regkey.OpenSubKey(Application.ProductName);
				regkey = regkey.OpenSubKey(Application.ProductVersion);
				regkey = regkey.OpenSubKey(REGISTRY_REG_KEY_NAME);
				returnValue = Convert.ToString(regkey.GetValue(REGISTRY_REGUSER_VALUE_NAME));
			}
			catch
			{
			}
			return returnValue;
		}

		public string GetRegisteredCode()
		{
			// Same path and empty default as GetRegisteredUser, reading the code value instead.
			string returnValue = "";
			try
			{
				RegistryKey regkey = Registry.CurrentUser;
				regkey = regkey.OpenSubKey("Software");
				regkey = regkey.OpenSubKey(Application.CompanyName);
				regkey = regkey.OpenSubKey(Application.ProductName);
				regkey = regkey.OpenSubKey(Application.ProductVersion);
				regkey = regkey.OpenSubKey(REGISTRY_REG_KEY_NAME);
				returnValue = Convert.ToString(regkey.GetValue(REGISTRY_REGCODE_VALUE_NAME));
			}
			catch
			{
			}
			return returnValue;
		}

		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			if(Register(txtName.Text, txtCode.Text))
			{
				MessageBox.Show("Thank you for registering!", "Registration Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// Updating the shared flag before RefreshInfo switches the dialog to its
				// registered layout at once.
				AppMain.IsRegistered = true;
				RefreshInfo();
			}
			else
			{
				MessageBox.Show("The registration failed. Please be sure the name you entered is exactly the same as the name you registered with. Be sure to captilize all the same letters as well. Also, verify the registraion code you entered here matches the code that was sent to you. If you continue to have problems registering, please contact us.", "Registration Failed", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void Registration_Load(object sender, System.EventArgs e)
		{
			RefreshInfo();
		}

		/// <summary>
		/// Chooses one of three layouts from AppMain: registered, with fields read-only and filled
		/// from the registry; trial, with time remaining; or expired.
		/// </summary>
		private void RefreshInfo()
		{
			lnkWebsite.Text = "Visit Website";
			if(AppMain.IsRegistered)
			{
				lblThankYou.Text = "Thank you for registering " + Application.ProductName + " !";
				lblMessage.Text = "Because you have registered, you can now check for updates right from the application and choose if you want to automatically have the updates downloaded and installed for you. Your registration also entitles you to all future upgrades of this application.";
				btnBuy.Enabled = false;
				btnRegister.Enabled = false;
				txtName.ReadOnly = true;
				txtCode.ReadOnly = true;
				txtName.Text = GetRegisteredUser();
				txtCode.Text = GetRegisteredCode();
				btnClose.Text = "OK";
			} 
			else
			{
				lblThankYou.Text = "Thank you for trying " + Application.ProductName + " !";
				if(AppMain.IsTrial) 
				{
					DateTime startDate = GetTrialStartDate();
					DateTime expireDate = startDate.AddDays(AppMain.TrialDays);
					// Days and Hours are components, not totals; 2 days 5 hours left shows "2
					// day(s) 5 hour(s)".
					TimeSpan daysLeft = expireDate.Subtract(DateTime.Now);
					lblMessage.Text = "This application is shareware. You have " + daysLeft.Days + " day(s) " + daysLeft.Hours + " hour(s) left to try " + Application.ProductName + " with full functionality. After that, if you find this program useful and want to continue to use it, you must purchase a registered version. Continuing use of this application after this time without registering is a crime.\r\n\r\nIf you have already purchased a registered version, please enter the name you registered with and the registration code provided to you and click the Register button to activate the registration.";
					btnClose.Text = "Try";
				} 
				else 
				{
					lblMessage.Text = "This application is shareware and the trial period has expired. Continued use is a crime. " + Application.ProductName + " will continue to function but you will only be able to load a few plugins at a time. To legally continue using this application and to gain full functionality, purchase a registered version.\r\n\r\nIf you have already purchased a registered version, please enter the name you registered with and the registration code provided to you and click the Register button to activate the registration.";
					btnClose.Text = "OK";
				}
			}

		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void lnkWebsite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opening the URL through Process.Start hands it to the default browser; any
				// failure is shown in a message box.
				System.Diagnostics.Process.Start("http://www.productsite.example");
			}
			catch(Exception ex) 
			{
				MessageBox.Show(ex.Message, "Error Linking to Website", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void btnBuy_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("http://store.eSellerate.net/ips/buy-ipodagent");
			}
			catch(Exception ex) 
			{
				MessageBox.Show(ex.Message, "Error Linking to Website", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
