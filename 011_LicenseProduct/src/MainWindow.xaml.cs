/*
 * Fills a registration form from product XML on the clipboard. When the entered details form a
 * licensed product, it stores them under a per-product machine registry key and mails a notice
 * through Exchange Web Services. The clipboard is read once at construction and again on each
 * Paste click. The Register click replaces the shared _product field with a product built from the
 * text boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Security.Principal;
using System.DirectoryServices;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Exchange.WebServices.Autodiscover;

namespace LicenseProduct
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Holds the last product read from the clipboard or built by Register; when clipboard
		/// parsing fails it keeps its previous value, so the form is refilled from that value.
		/// </summary>
		private Ixnovel.Base.Product _product;

		public MainWindow()
		{
			InitializeComponent();

			PasteClipboard();
		}

		private void PasteClipboard()
		{
			try
			{
				string product = Clipboard.GetText();
				StringReader sr = new StringReader(product);
				// DTD processing is prohibited and no resolver is set, so the reader neither
				// processes DTDs nor resolves external resources in the clipboard text.
				XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
				XmlSerializer x = new XmlSerializer(typeof(Ixnovel.Base.Product));
				_product = x.Deserialize(XmlReader.Create(sr, settings)) as Ixnovel.Base.Product;
			}
			catch (InvalidOperationException)
			{
			}
			catch (XmlException)
			{
			}

			if (_product != null)
			{
				ProductNameTextBox.Text = _product.Name;
				EmailTextBox.Text = _product.RegisteredEmail;
				LicenseCountTextBox.Text = _product.LicenseCount.ToString(CultureInfo.InvariantCulture);
				LicenseTextBox.Text = _product.LicenseCode;
			}
		}

		private void RegisterButton_Click(object sender, RoutedEventArgs routedEventArgs)
		{
			int licenseCount = int.Parse(LicenseCountTextBox.Text, CultureInfo.CurrentCulture);
			_product = new Ixnovel.Base.Product(ProductNameTextBox.Text, string.Empty, "1.0", LicenseTextBox.Text, EmailTextBox.Text, licenseCount);

			// Only a product that reports itself licensed is written or reported; otherwise the
			// click changes nothing on screen.
			if (_product.IsLicensed)
			{
				// On a 64-bit OS the path goes through Wow6432Node, the registry view used by
				// 32-bit programs, and every key ends with the product name.
				string key = Ixnovel.Base.Cobol.X64BitOS ? 
					"HKEY_LOCAL_MACHINE\\SOFTWARE\\" + "Wow6432Node\\" + "Ixnovel Pty Ltd\\" + _product.Name : 
					"HKEY_LOCAL_MACHINE\\SOFTWARE\\" + "Ixnovel Pty Ltd\\" + _product.Name;

				try
				{
					Microsoft.Win32.Registry.SetValue(key, "RegisteredEmail", _product.RegisteredEmail, Microsoft.Win32.RegistryValueKind.String);
					Microsoft.Win32.Registry.SetValue(key, "LicenseCount", _product.LicenseCount, Microsoft.Win32.RegistryValueKind.DWord);
					Microsoft.Win32.Registry.SetValue(key, "LicenseCode", _product.LicenseCode, Microsoft.Win32.RegistryValueKind.String);
					SendEmail(_product.Name, _product.RegisteredEmail, _product.LicenseCount);
					// SendEmail catches its own failures, so the button is disabled once all three
					// registry writes succeed, even when the email was not sent.
					RegisterButton.IsEnabled = false;
				}
				catch (UnauthorizedAccessException)
				{
					MessageBox.Show("In order to register your product this program must run with Administrator privileges");
				}
			}
		}

		private void PasteButton_Click(object sender, RoutedEventArgs routedEventArgs)
		{
			PasteClipboard();
		}

		private void SendEmail(string product, string userEmail, int licenseCount)
		{
			WindowsIdentity user = WindowsIdentity.GetCurrent();
			string login = user != null ? user.Name : string.Empty;
			string name = GetFullName(login);

			FeedbackTextBlock.Text = "Contacting registration server ...";
			FeedbackTextBlock.Refresh();
			// The send below runs synchronously on the UI thread, so the wait cursor and status
			// text are set before it starts.
			Cursor = Cursors.Wait;

			string emailAddress = "robot" + "@" + "licensing.example";
			string exchangePassword = "<EXCHANGE_PASSWORD>";

			try
			{
				ExchangeService service = new ExchangeService();
				service.Credentials = new WebCredentials(emailAddress, exchangePassword);
				service.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
				service.Timeout = 5000000;

				EmailMessage msg = new EmailMessage(service);
				msg.Subject = string.Format(CultureInfo.CurrentCulture, "License {0} for {1} ({2} copies)", product, userEmail, licenseCount);
				msg.Body = new MessageBody("<strong>User:</strong> " + login + " (" + name + ")" + "<br/>" + "<strong>Machine:</strong> " + Environment.MachineName);
				msg.ToRecipients.Add("Registration@licensing.example");
				msg.SendAndSaveCopy();

				FeedbackTextBlock.Text = "Registration successful";
				FeedbackTextBlock.Refresh();
				Cursor = Cursors.Arrow;
			}
			catch (Exception)
			{
				Cursor = Cursors.Arrow;
				MessageBox.Show("Could not contact registration server. Please check internet connection and re-try registration.");
			}
		}

		public static string GetFullName(string strLogin)
		{
			string fullName;
			string strPC;
			string strUser;
			int i = strLogin.IndexOf('\\');
			if (i == -1)
			{
				i = strLogin.IndexOf('@');
			}
			if (i == -1)
			{
				strPC = Environment.MachineName;
				strUser = strLogin;
			}
			else
			{
				strPC = strLogin.Substring(0, i);
				strUser = strLogin.Substring(i + 1);
			}
			try
			{
				DirectoryEntry userEntry = new DirectoryEntry("WinNT://" + strPC + "/" + strUser);
				fullName = userEntry.Properties["FullName"].Value.ToString();
			}
			catch (Exception ex)
			{
				// Any lookup failure, including a missing FullName value, returns the exception
				// message in place of the name.
				fullName = ex.Message;
			}
			return fullName;
		}
	}
}
