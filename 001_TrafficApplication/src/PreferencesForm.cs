/*
 * Edits a Preferences object in a dialog with two tabs, one for automatic refresh and one for the
 * proxy. The constructor copies the current values into the controls. DoUI enables the interval
 * list and the proxy text boxes only while their check boxes are ticked, and it runs again
 * whenever either check box changes. Nothing is written back until the form closes. The Closing
 * handler checks the port when a proxy is in use; if that check fails it cancels the close and
 * shows the proxy tab, and otherwise it copies the controls into the Preferences object and saves
 * it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using ControlsEx;
namespace TrafficApplication
{
	
	public class PreferencesForm : FormEx
	{
		private TabControlEx _tabControl;
		private TabPage _autoRefreshTabPage;
		private TabPage _proxyTabPage;
		private ControlsEx.ComboBoxEx _intervalComboBox;
		private CheckBox _eveningCheckBox;
		private CheckBox _morningCheckBox;
		private TextBoxEx _proxyServerTextBox;
		private CheckBox _useProxyCheckBox;
		private Label Label1;
		private Label Label2;
		private TextBoxEx _proxyServerPortTextBox;
		private Preferences _preferences;
		private ControlsEx.DialogTitle dialogTitle1;
		private ControlsEx.DialogTitle dialogTitle2;
		private MainMenu mainMenu1;


		public PreferencesForm(Preferences preferences)
		{ 
			_preferences = preferences;
			// The controls exist only after InitializeComponent, so the preference values are
			// copied in after this call.
			InitializeComponent();
		
			_morningCheckBox.Checked = preferences.StartupRefresh;
			_eveningCheckBox.Checked = preferences.RegularRefresh;
			_intervalComboBox.DataSource = Preferences.SupportedRefreshIntervals();
			_intervalComboBox.DisplayMember = "Description";
			_intervalComboBox.ValueMember = "Value";
			// The interval is passed as text and matched against the Value member of the supported
			// intervals.
			_intervalComboBox.SelectedValue = preferences.RegularRefreshInterval.ToString();
			_useProxyCheckBox.Checked = preferences.UseProxy;
			_proxyServerTextBox.Text = preferences.ProxyServer;
			_proxyServerPortTextBox.Text = preferences.ProxyHTTPPort;
			// Sets the starting enabled state before the user can change anything.
			DoUI();
			// Group 1 holds the Auto Refresh tab's inputs and group 2 the Proxy tab's; the tab
			// control joins both groups.
			AddFocusGroupItem(_morningCheckBox, 1);
			AddFocusGroupItem(_eveningCheckBox, 1);
			AddFocusGroupItem(_intervalComboBox, 1);
			AddFocusGroupItem(_tabControl, 1);
			AddFocusGroupItem(_useProxyCheckBox, 2);
			AddFocusGroupItem(_proxyServerTextBox, 2);
			AddFocusGroupItem(_proxyServerPortTextBox, 2);
			AddFocusGroupItem(_tabControl, 2);
		}

		/// <summary>
		/// Keeps each dependent input enabled only while its check box is ticked.
		/// </summary>
		void DoUI()
		{
			_intervalComboBox.Enabled = _eveningCheckBox.Checked;
			_proxyServerTextBox.Enabled = _useProxyCheckBox.Checked;
			_proxyServerPortTextBox.Enabled = _useProxyCheckBox.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose( disposing );
		}

#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		
		private void InitializeComponent()
		{
			this.mainMenu1 = new MainMenu();
			this._tabControl = new ControlsEx.TabControlEx();
			this._autoRefreshTabPage = new TabPage();
			this.dialogTitle1 = new ControlsEx.DialogTitle();
			this._morningCheckBox = new System.Windows.Forms.CheckBox();
			this._eveningCheckBox = new System.Windows.Forms.CheckBox();
			this._intervalComboBox = new ControlsEx.ComboBoxEx();
			this._proxyTabPage = new TabPage();
			this.dialogTitle2 = new ControlsEx.DialogTitle();
			this.Label1 = new System.Windows.Forms.Label();
			this._useProxyCheckBox = new System.Windows.Forms.CheckBox();
			this.Label2 = new System.Windows.Forms.Label();
			this._proxyServerTextBox = new ControlsEx.TextBoxEx();
			this._proxyServerPortTextBox = new ControlsEx.TextBoxEx();
			this._tabControl.Controls.Add(this._autoRefreshTabPage);
			this._tabControl.Controls.Add(this._proxyTabPage);
			this._tabControl.FocusProvider = this;
			this._tabControl.Location = new System.Drawing.Point(0, 0);
			this._tabControl.SelectedIndex = 0;
			this._tabControl.Size = new System.Drawing.Size(240, 188);
			this._autoRefreshTabPage.Controls.Add(this.dialogTitle1);
			this._autoRefreshTabPage.Controls.Add(this._morningCheckBox);
			this._autoRefreshTabPage.Controls.Add(this._eveningCheckBox);
			this._autoRefreshTabPage.Controls.Add(this._intervalComboBox);
			this._autoRefreshTabPage.Location = new System.Drawing.Point(0, 0);
			this._autoRefreshTabPage.Size = new System.Drawing.Size(240, 165);
			this._autoRefreshTabPage.Text = "Auto Refresh";
			this.dialogTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.dialogTitle1.Icon = ((System.Drawing.Bitmap)(null));
			this.dialogTitle1.Location = new System.Drawing.Point(0, 0);
			this.dialogTitle1.Size = new System.Drawing.Size(240, 23);
			this.dialogTitle1.Text = "Preferences";
			this._morningCheckBox.Location = new System.Drawing.Point(8, 38);
			this._morningCheckBox.Size = new System.Drawing.Size(100, 20);
			this._morningCheckBox.Text = "Startup";
			this._eveningCheckBox.Location = new System.Drawing.Point(8, 65);
			this._eveningCheckBox.Size = new System.Drawing.Size(118, 20);
			this._eveningCheckBox.Text = "Regular Interval";
			this._eveningCheckBox.CheckStateChanged += new System.EventHandler(this.eveningCheckBox_CheckStateChanged);
			this._intervalComboBox.FocusProvider = this;
			this._intervalComboBox.Location = new System.Drawing.Point(34, 92);
			this._intervalComboBox.Size = new System.Drawing.Size(100, 22);
			this._proxyTabPage.Controls.Add(this.dialogTitle2);
			this._proxyTabPage.Controls.Add(this.Label1);
			this._proxyTabPage.Controls.Add(this._useProxyCheckBox);
			this._proxyTabPage.Controls.Add(this.Label2);
			this._proxyTabPage.Controls.Add(this._proxyServerTextBox);
			this._proxyTabPage.Controls.Add(this._proxyServerPortTextBox);
			this._proxyTabPage.Location = new System.Drawing.Point(0, 0);
			this._proxyTabPage.Size = new System.Drawing.Size(240, 165);
			this._proxyTabPage.Text = "Proxy";
			this._proxyTabPage.EnabledChanged += new System.EventHandler(this.OnMenuStateChange);
			this.dialogTitle2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.dialogTitle2.Icon = ((System.Drawing.Bitmap)(null));
			this.dialogTitle2.Location = new System.Drawing.Point(0, 0);
			this.dialogTitle2.Size = new System.Drawing.Size(240, 23);
			this.dialogTitle2.Text = "Preferences";
			this.Label1.Location = new System.Drawing.Point(39, 93);
			this.Label1.Size = new System.Drawing.Size(71, 21);
			this.Label1.Text = "HTTP Port :";
			this._useProxyCheckBox.Location = new System.Drawing.Point(7, 29);
			this._useProxyCheckBox.Size = new System.Drawing.Size(100, 20);
			this._useProxyCheckBox.Text = "Use Proxy";
			this._useProxyCheckBox.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
			this.Label2.Location = new System.Drawing.Point(39, 64);
			this.Label2.Size = new System.Drawing.Size(71, 20);
			this.Label2.Text = "Server :";
			this._proxyServerTextBox.AllowPhoneChars = false;
			this._proxyServerTextBox.FocusProvider = this;
			this._proxyServerTextBox.Location = new System.Drawing.Point(116, 64);
			this._proxyServerTextBox.Numeric = false;
			this._proxyServerTextBox.Size = new System.Drawing.Size(100, 21);
			this._proxyServerTextBox.Text = "textBox1";
			this._proxyServerPortTextBox.AllowPhoneChars = false;
			this._proxyServerPortTextBox.FocusProvider = this;
			this._proxyServerPortTextBox.Location = new System.Drawing.Point(116, 93);
			this._proxyServerPortTextBox.Numeric = false;
			this._proxyServerPortTextBox.Size = new System.Drawing.Size(100, 21);
			this._proxyServerPortTextBox.Text = "textBox2";
			this.ClientSize = new System.Drawing.Size(240, 188);
			this.Controls.Add(this._tabControl);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Traffic";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PreferencesForm_Closing);
		}

#endregion

		private void OnCheckStateChanged(object sender, EventArgs e)
		{
			DoUI();
		}

		private void eveningCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			DoUI();
		}

		private void PreferencesForm_Closing(object sender, CancelEventArgs e)
		{
			// Only the port is checked, and only when a proxy is in use; the server text is saved
			// unchecked.
			if (_useProxyCheckBox.Checked)
			{
				if (!ValidateProxy(_proxyServerPortTextBox))
				{
					// Cancelling keeps the form open and skips every save below.
					e.Cancel = true;
					return;
				}
			}

			_preferences.StartupRefresh = _morningCheckBox.Checked;
			_preferences.RegularRefresh = _eveningCheckBox.Checked;
			// With regular refresh off, the stored interval keeps its previous value.
			if (_eveningCheckBox.Checked)
			{
				_preferences.RegularRefreshInterval = Convert.ToInt32(_intervalComboBox.SelectedValue);
			}
			_preferences.UseProxy = _useProxyCheckBox.Checked;
			// Unticking the proxy keeps the old server and port in the preferences; only the flag
			// changes.
			if (_useProxyCheckBox.Checked)
			{
				_preferences.ProxyServer = _proxyServerTextBox.Text;
				_preferences.ProxyHTTPPort = _proxyServerPortTextBox.Text;
			}
			_preferences.Save();
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// On failure it selects the whole entry and switches to tab index 1, the Proxy page, so
		/// the user can retype it at once.
		/// </summary>
		private bool ValidateProxy(TextBox tb)
		{
			if (!ValidateProxy(tb.Text))
			{
				tb.Focus();
				tb.SelectionStart = 0;
				tb.SelectionLength = tb.Text.Length;
				_tabControl.SelectedIndex = 1;
				return false;
			}

			return true;
		}

		/// <summary>
		/// For example, "" shows the empty-entry message, "70000" and "80a" show the range message,
		/// and "8080" passes.
		/// </summary>
		private bool ValidateProxy(string s)
		{
			if (s.Length == 0)
			{
				MessageBox.Show("Please enter an port number" ,"Error");
				return false;
			}

			if (!IsValidUInt32(s))
			{
				MessageBox.Show("Please enter a number in the range 0 to 65535");
				return false;
			}
 
			return true;
		}

		/// <summary>
		/// Walks the control tree breadth first from the form's own collection, so results come
		/// level by level and the form itself is not included.
		/// </summary>
		private Control[] GetAllControls()
		{
			ArrayList tmpControls = new ArrayList();
			Queue queue = new Queue();
			queue.Enqueue(Controls);
			while (queue.Count > 0)
			{
				Control.ControlCollection collection = queue.Dequeue() as Control.ControlCollection;
				if (collection == null || collection.Count == 0)
				{
					continue;
				}
				foreach (Control c in collection)
				{
					tmpControls.Add(c);
					
					queue.Enqueue(c.Controls);
				}
			}
			return (Control[])tmpControls.ToArray(typeof(Control));
		}
		/// <summary>
		/// The check parses with Convert.ToUInt16, so it accepts 0 to 65535. For example, "65535"
		/// passes, while "65536" fails with an overflow and "-1" or "abc" fail to parse; each
		/// failure is caught and gives false.
		/// </summary>
		private bool IsValidUInt32(string s)
		{
			bool b = false;
			try
			{
				Convert.ToUInt16(s);
				b = true;
			}
			catch (Exception)
			{
			}
		
			return b;
		}

		private void OnMenuStateChange(object sender, EventArgs e)
		{
			
		}
	}
}
