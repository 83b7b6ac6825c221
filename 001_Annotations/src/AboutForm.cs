using System;
using System.Reflection;
using System.Windows.Forms;

namespace Annotations
{
	internal sealed partial class AboutForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private PictureBox logoPictureBox;
		private Label labelProductName;
		private Label labelVersion;
		private Label labelCopyright;
		private Label labelCompanyName;
		private TextBox textBoxDescription;
		private Button okButton;

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			// components holds designer-created components and is null when the designer added
			// none, so the check avoids a NullReferenceException. Managed parts are released only
			// on explicit disposal.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		public AboutForm()
		{
			InitializeComponent();
			// The StringTable entry is used as the format string, and AssemblyTitle fills its {0}
			// slot.
			Text =  string.Format(StringTable.GetString(397), AssemblyTitle);
			labelProductName.Text = AssemblyProduct;
			labelVersion.Text = string.Format(StringTable.GetString(416), AssemblyVersion);
			labelCopyright.Text = AssemblyCopyright;
			labelCompanyName.Text = AssemblyCompany;
			textBoxDescription.Text = AssemblyDescription;
		}


		#region Attributen-Zugriff der Assembly

		public string AssemblyTitle {
			get {
				// Passing false for inherit counts only attributes declared on this assembly, and
				// the first match is used.
				var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				if (attributes.Length > 0) {
					AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
					if (!string.IsNullOrEmpty(titleAttribute.Title)) {
						return titleAttribute.Title;
					}
				}
				return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
			}
		}

		public string AssemblyVersion {
			// Version.ToString() renders all four parts, e.g. 1.2.0.0.
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		public string AssemblyDescription {
			get {
				var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
				if (attributes.Length == 0) {
					return string.Empty;
				}
				return ((AssemblyDescriptionAttribute)attributes[0]).Description;
			}
		}

		public string AssemblyProduct {
			get {
				var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
				if (attributes.Length == 0) {
					return string.Empty;
				}
				return ((AssemblyProductAttribute)attributes[0]).Product;
			}
		}

		public string AssemblyCopyright {
			get {
				var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				if (attributes.Length == 0) {
					return string.Empty;
				}
				return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
			}
		}

		public string AssemblyCompany {
			get {
				var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
				if (attributes.Length == 0) {
					return string.Empty;
				}
				return ((AssemblyCompanyAttribute)attributes[0]).Company;
			}
		}
		#endregion
	}
}
