/*
 * Drives a six-page subscription wizard whose fields are loaded from a server message segment and
 * whose answers go back through that segment. The segment constructor fills each control from its
 * item id and registers it in hash_, then reports the server's first error and opens the page that
 * holds that field. Next validates the current page and then either moves forward or closes the
 * dialog. Page index 1 finishes the existing-account path, the Create button jumps to page 2, and
 * page index 5 finishes the new-account path. Response writes a "y" or "n" flag into item 1 and
 * builds the reply from the command id chosen by Next or Cancel.
 */
using TrafficComms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TrafficApplication.DynamicDialog
{
    public class SubscribeDialog : TrafficDialogBase, TrafficDialogInterface
    {
        /// <summary>
        /// Set true only when the wizard finishes from the last page. Response turns it into "y" or
        /// "n" in item 1, so a Cancel or a finish on page index 1 yields "n".
        /// </summary>
        private bool getToDaddyModeOn;
        /// <summary>
        /// Command id from the segment's OK or Cancel command, set just before Close. It stays 0 if
        /// the dialog closes without either handler running.
        /// </summary>
        private int finalResponse;
        /// <summary>
        /// Its selected index sets how many cities ValidateTabPage1 demands and whether the city
        /// list is shown.
        /// </summary>
        private ControlsEx.ComboBoxEx cbSubscriptionPlan;
        /// <summary>
        /// The page index of this control drives validation, the Next button's text and which page
        /// Next moves to.
        /// </summary>
        private System.Windows.Forms.TabControl dynamicDialogControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        /// <summary>
        /// Its text changes with the page: "Finish", "Submit" or "Next".
        /// </summary>
        private System.Windows.Forms.MenuItem nextButton;
        private System.Windows.Forms.MenuItem cancelButton;
        private System.Windows.Forms.Panel panel1;
        // region controls
        private ControlsEx.MultiSelectControl cbCityPlan;
        private ControlsEx.DialogTitle dialogTitle1;
        private ControlsEx.DialogTitle dialogTitle2;
        private System.Windows.Forms.Button button1;
        private ControlsEx.TextBoxEx pwdCreateGoPass;
        private ControlsEx.TextBoxEx tbEmail;
        private System.Windows.Forms.TabPage tabPage3;
        private ControlsEx.DialogTitle dialogTitle3;
        private ControlsEx.TextBoxEx tbEmail2;
        private ControlsEx.TextBoxEx tbLastName;
        private ControlsEx.TextBoxEx tbFirstName;
        private System.Windows.Forms.TabPage tabPage4;
        private ControlsEx.DialogTitle dialogTitle4;
        private ControlsEx.TextBoxEx tbPhone;
        private ControlsEx.TextBoxEx tbCardNumber;
        private ControlsEx.TextBoxEx tbCity;
        private ControlsEx.TextBoxEx tbZip;
        private ControlsEx.ComboBoxEx cbState;
        private ControlsEx.ComboBoxEx cbCardType;
        private ControlsEx.TextBoxEx tbAddr2;
        private ControlsEx.DialogTitle dialogTitle5;
        private ControlsEx.TextBoxEx tbAddr1;
        private ControlsEx.TextBoxEx tbFirstLast;
        private ControlsEx.DialogTitle dialogTitle6;
        private ControlsEx.TextBoxEx tbSecurityCode;
        private ControlsEx.ComboBoxEx cbExpYear;
        private ControlsEx.ComboBoxEx cbExpMonth;
        // region labels
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.MainMenu mainMenu1;

        public SubscribeDialog() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The message must be set before AnyRefreshUI reads its items. OnFinished runs last
        /// because it needs hash_ filled.
        /// </summary>
        public SubscribeDialog(MessageSegment2 segment) : this()
        {
            segment_ = segment;
            AnyRefreshUI();
            OnFinished();
        }

        /// <summary>
        /// Shows the server's first error option and moves to the page holding the field at fault.
        /// The option Id should be one of the ids registered in AnyRefreshUI. If it is not, the
        /// lookup finds no control and nothing is focused. The dialog is not shown yet, so the
        /// field is made its active control, which takes the focus when it is shown.
        /// </summary>
        private void OnFinished()
        {
            ChoiceItem ci = (ChoiceItem)segment_.GetItem(0);
            if (ci.Options.Count > 0)
            {
                Option o = (Option) ci.Options[0];
                MessageBox.Show(o.Title, "Subscription Problem");
                // set focus
                Control c = (Control) hash_[o.Id];
                int tab = GetTabIndex(c);
                // GetTabIndex returns -1 when the control is not a direct child of any page,
                // including a null lookup, and then the first page is shown.
                dynamicDialogControl1.SelectedIndex = tab >= 0 ? tab : 0;
                ActiveControl = c;
            }
        }

        private int GetTabIndex(Control c)
        {
            // Only each page's direct Controls are searched, so a field nested inside another
            // container on a page is not found and gives -1.
            for(int z=0; z < dynamicDialogControl1.TabPages.Count; z++)
            {
                if (dynamicDialogControl1.TabPages[z].Controls.Contains(c))
                    return z;
            }
            return -1;
        }

        /// <summary>
        /// Each number is the message item id for that field, and the last argument is the page
        /// index passed to AddFocusGroupItem. hash_.Add throws on a duplicate key, so every id
        /// must be unique and this method must run only once. The city visibility update follows
        /// the plan combo so it sees the plan that was preloaded.
        /// </summary>
        private void AnyRefreshUI()
        {
            SetCbControl(2, cbSubscriptionPlan, 0);
            SetMultiSelectControl(3, cbCityPlan, 0);
            UpdateCityPlanVisibility();
            // Page 1 holds only ids 10 and 11, the existing-account login; ids 12 onward sit on
            // the new-account pages 2 to 5. Id 20 goes on page 2 although its number is out of
            // sequence.
            SetEditControl(10, tbEmail, 1);
            SetEditControl(11, pwdCreateGoPass, 1);
            SetEditControl(12, tbFirstName, 2);
            SetEditControl(13, tbLastName, 2);
            SetEditControl(20, tbEmail2, 2);
            SetEditControl(14, tbAddr1, 3);
            SetEditControl(15, tbAddr2, 3);
            SetEditControl(16, tbCity, 3);
            SetCbControl(17, cbState, 3);
            SetEditControl(18, tbZip, 3);
            SetEditControl(19, tbPhone, 3);
            SetEditControl(30, tbFirstLast, 4);
            SetCbControl(31, cbCardType, 4);
            SetEditControl(32, tbCardNumber, 4);
            SetCbControl(33, cbExpMonth, 5);
            SetCbControl(34, cbExpYear, 5);
            SetEditControl(35, tbSecurityCode, 5);
        }

        private void SetEditControl(int id, ControlsEx.TextBoxEx ctl, int tabPageId)
        {
            // The item for this id must be an EditItem, or the cast throws before the control is
            // registered.
            EditItem ei = (EditItem) segment_.GetItem(id);
            ctl.Text = ei.Text;
            hash_.Add(id, ctl);
            ctl.FocusProvider = this;
            // setup events
            AddFocusGroupItem(ctl, tabPageId);
        }

        private void SetCbControl(int id, ControlsEx.ComboBoxEx cb, int tabPageId)
        {
            SingleChoiceItem sci = (SingleChoiceItem) segment_.GetItem(id);
            // The SingleChoiceItem itself is the data source, so each option's Title is displayed
            // and its Id is the value. Setting SelectedValue to the item's SelectedItem preselects
            // the server's choice.
            cb.DataSource = sci;
            cb.DisplayMember = "Title";
            cb.ValueMember = "Id";
            cb.SelectedValue = sci.SelectedItem;
            // If binding raises SelectedIndexChanged on the plan combo, its handler clears the
            // city list. The plan (id 2) is bound before the cities (id 3) are added, so the
            // preloaded city selections survive.
            hash_.Add(id, cb);
            cb.FocusProvider = this;
            // setup events
            AddFocusGroupItem(cb, tabPageId);
        }

        private void SetMultiSelectControl(int id, ControlsEx.MultiSelectControl mc, int tabPageId)
        {
            ChoiceItem ci = (ChoiceItem) segment_.GetItem(id);
            // Options are added in list order with their own selected flags. ValidateTabPage1
            // later counts the selected entries, not their titles.
            foreach(Option o in ci.GetList())
            {
                mc.AddItem(o.Title, o.Selected);
            }
            hash_.Add(id, mc);
            mc.FocusProvider = this;
            // setup events
            AddFocusGroupItem(mc, tabPageId);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubscribeDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.tbCardNumber = new ControlsEx.TextBoxEx();
            this.label19 = new System.Windows.Forms.Label();
            this.cbCardType = new ControlsEx.ComboBoxEx();
            this.label18 = new System.Windows.Forms.Label();
            this.tbFirstLast = new ControlsEx.TextBoxEx();
            this.label17 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.dialogTitle5 = new ControlsEx.DialogTitle();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.label23 = new System.Windows.Forms.Label();
            this.tbSecurityCode = new ControlsEx.TextBoxEx();
            this.label24 = new System.Windows.Forms.Label();
            this.cbExpYear = new ControlsEx.ComboBoxEx();
            this.cbExpMonth = new ControlsEx.ComboBoxEx();
            this.label22 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.dialogTitle6 = new ControlsEx.DialogTitle();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.nextButton = new System.Windows.Forms.MenuItem();
            this.cancelButton = new System.Windows.Forms.MenuItem();
            this.dynamicDialogControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dialogTitle1 = new ControlsEx.DialogTitle();
            this.cbCityPlan = new ControlsEx.MultiSelectControl();
            this.cbSubscriptionPlan = new ControlsEx.ComboBoxEx();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.pwdCreateGoPass = new ControlsEx.TextBoxEx();
            this.tbEmail = new ControlsEx.TextBoxEx();
            this.button1 = new System.Windows.Forms.Button();
            this.dialogTitle2 = new ControlsEx.DialogTitle();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tbEmail2 = new ControlsEx.TextBoxEx();
            this.tbLastName = new ControlsEx.TextBoxEx();
            this.tbFirstName = new ControlsEx.TextBoxEx();
            this.dialogTitle3 = new ControlsEx.DialogTitle();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tbZip = new ControlsEx.TextBoxEx();
            this.cbState = new ControlsEx.ComboBoxEx();
            this.dialogTitle4 = new ControlsEx.DialogTitle();
            this.tbPhone = new ControlsEx.TextBoxEx();
            this.tbCity = new ControlsEx.TextBoxEx();
            this.tbAddr2 = new ControlsEx.TextBoxEx();
            this.tbAddr1 = new ControlsEx.TextBoxEx();
            this.panel1 = new System.Windows.Forms.Panel();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 61);
            this.label1.Size = new System.Drawing.Size(100, 20);
            this.label1.Text = "First Name:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 89);
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "Last Name:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 116);
            this.label3.Size = new System.Drawing.Size(100, 20);
            this.label3.Text = "Email:";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(5, 31);
            this.label4.Size = new System.Drawing.Size(67, 20);
            this.label4.Text = "Account:";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(5, 66);
            this.label5.Size = new System.Drawing.Size(67, 15);
            this.label5.Text = "Cities:";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(8, 164);
            this.label6.Size = new System.Drawing.Size(71, 20);
            this.label6.Text = "Password:";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(8, 138);
            this.label7.Size = new System.Drawing.Size(71, 20);
            this.label7.Text = "Email:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 100);
            this.label8.Size = new System.Drawing.Size(225, 35);
            this.label8.Text = "Or, if you already have a GoPass account, please enter it here.";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 30);
            this.label9.Size = new System.Drawing.Size(225, 44);
            this.label9.Text = "Payments are handled by Handango. If you do not have a Handango GoPass account, please create one now.";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 26);
            this.label10.Size = new System.Drawing.Size(225, 20);
            this.label10.Text = "Please enter your personal info.";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 134);
            this.label11.Size = new System.Drawing.Size(48, 20);
            this.label11.Text = "Zip:";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(7, 160);
            this.label12.Size = new System.Drawing.Size(48, 20);
            this.label12.Text = "Phone:";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(8, 108);
            this.label13.Size = new System.Drawing.Size(48, 20);
            this.label13.Text = "State:";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(8, 82);
            this.label14.Size = new System.Drawing.Size(48, 20);
            this.label14.Text = "City:";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(9, 56);
            this.label15.Size = new System.Drawing.Size(48, 20);
            this.label15.Text = "Addr 2:";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(8, 30);
            this.label16.Size = new System.Drawing.Size(49, 20);
            this.label16.Text = "Addr 1:";
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.tbCardNumber);
            this.tabPage5.Controls.Add(this.label19);
            this.tabPage5.Controls.Add(this.cbCardType);
            this.tabPage5.Controls.Add(this.label18);
            this.tabPage5.Controls.Add(this.tbFirstLast);
            this.tabPage5.Controls.Add(this.label17);
            this.tabPage5.Controls.Add(this.label20);
            this.tabPage5.Controls.Add(this.dialogTitle5);
            this.tabPage5.Location = new System.Drawing.Point(0, 0);
            this.tabPage5.Size = new System.Drawing.Size(240, 193);
            this.tabPage5.Text = "tabPage5";
            // 
            // tbCardNumber
            // 
            this.tbCardNumber.AllowPhoneChars = false;
            this.tbCardNumber.Location = new System.Drawing.Point(87, 147);
            this.tbCardNumber.MaxLength = 24;
            this.tbCardNumber.Numeric = true;
            this.tbCardNumber.Size = new System.Drawing.Size(150, 21);
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(4, 148);
            this.label19.Size = new System.Drawing.Size(83, 20);
            this.label19.Text = "Card Number:";
            // 
            // cbCardType
            // 
            this.cbCardType.Location = new System.Drawing.Point(87, 119);
            this.cbCardType.Size = new System.Drawing.Size(150, 22);
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(4, 121);
            this.label18.Size = new System.Drawing.Size(71, 20);
            this.label18.Text = "Card Type:";
            // 
            // tbFirstLast
            // 
            this.tbFirstLast.AllowPhoneChars = false;
            this.tbFirstLast.Location = new System.Drawing.Point(4, 92);
            this.tbFirstLast.MaxLength = 64;
            this.tbFirstLast.Numeric = false;
            this.tbFirstLast.Size = new System.Drawing.Size(233, 21);
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(4, 69);
            this.label17.Size = new System.Drawing.Size(233, 20);
            this.label17.Text = "Full name on Credit Card:";
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(4, 30);
            this.label20.Size = new System.Drawing.Size(233, 20);
            this.label20.Text = "Please enter your credit card info.";
            // 
            // dialogTitle5
            // 
            this.dialogTitle5.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.dialogTitle5.Icon = ((System.Drawing.Bitmap)(resources.GetObject("dialogTitle5.Icon")));
            this.dialogTitle5.Location = new System.Drawing.Point(0, 0);
            this.dialogTitle5.Size = new System.Drawing.Size(240, 23);
            this.dialogTitle5.Text = "Create GoPass (3/4)";
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.label23);
            this.tabPage6.Controls.Add(this.tbSecurityCode);
            this.tabPage6.Controls.Add(this.label24);
            this.tabPage6.Controls.Add(this.cbExpYear);
            this.tabPage6.Controls.Add(this.cbExpMonth);
            this.tabPage6.Controls.Add(this.label22);
            this.tabPage6.Controls.Add(this.label21);
            this.tabPage6.Controls.Add(this.dialogTitle6);
            this.tabPage6.Location = new System.Drawing.Point(0, 0);
            this.tabPage6.Size = new System.Drawing.Size(240, 193);
            this.tabPage6.Text = "tabPage6";
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(7, 126);
            this.label23.Size = new System.Drawing.Size(172, 20);
            this.label23.Text = "(4 digit code on front of card)";
            // 
            // tbSecurityCode
            // 
            this.tbSecurityCode.AllowPhoneChars = false;
            this.tbSecurityCode.Location = new System.Drawing.Point(128, 100);
            this.tbSecurityCode.MaxLength = 4;
            this.tbSecurityCode.Numeric = true;
            this.tbSecurityCode.Size = new System.Drawing.Size(80, 21);
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(7, 102);
            this.label24.Size = new System.Drawing.Size(93, 20);
            this.label24.Text = "Security Code:";
            // 
            // cbExpYear
            // 
            this.cbExpYear.Location = new System.Drawing.Point(171, 63);
            this.cbExpYear.Size = new System.Drawing.Size(37, 22);
            // 
            // cbExpMonth
            // 
            this.cbExpMonth.Location = new System.Drawing.Point(128, 63);
            this.cbExpMonth.Size = new System.Drawing.Size(37, 22);
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(4, 63);
            this.label22.Size = new System.Drawing.Size(117, 20);
            this.label22.Text = "Exp. Date (MM/YY):";
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(3, 26);
            this.label21.Size = new System.Drawing.Size(233, 20);
            this.label21.Text = "Please complete your credit card info.";
            // 
            // dialogTitle6
            // 
            this.dialogTitle6.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.dialogTitle6.Icon = ((System.Drawing.Bitmap)(resources.GetObject("dialogTitle6.Icon")));
            this.dialogTitle6.Location = new System.Drawing.Point(0, 0);
            this.dialogTitle6.Size = new System.Drawing.Size(240, 23);
            this.dialogTitle6.Text = "Create GoPass (4/4)";
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.nextButton);
            this.mainMenu1.MenuItems.Add(this.cancelButton);
            // 
            // nextButton
            // 
            this.nextButton.Text = "Next";
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // dynamicDialogControl1
            // 
            this.dynamicDialogControl1.Controls.Add(this.tabPage1);
            this.dynamicDialogControl1.Controls.Add(this.tabPage2);
            this.dynamicDialogControl1.Controls.Add(this.tabPage3);
            this.dynamicDialogControl1.Controls.Add(this.tabPage4);
            this.dynamicDialogControl1.Controls.Add(this.tabPage5);
            this.dynamicDialogControl1.Controls.Add(this.tabPage6);
            this.dynamicDialogControl1.Location = new System.Drawing.Point(0, 0);
            this.dynamicDialogControl1.SelectedIndex = 0;
            this.dynamicDialogControl1.Size = new System.Drawing.Size(240, 216);
            // The tabs sit below the 188-pixel panel, as on the handheld, so the wizard's pages show whole.
            this.dynamicDialogControl1.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.dynamicDialogControl1.SelectedIndexChanged += new System.EventHandler(this.dynamicDialogControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dialogTitle1);
            this.tabPage1.Controls.Add(this.cbCityPlan);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.cbSubscriptionPlan);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Size = new System.Drawing.Size(240, 193);
            this.tabPage1.Text = "tabPage1";
            // 
            // dialogTitle1
            // 
            this.dialogTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.dialogTitle1.Icon = ((System.Drawing.Bitmap)(resources.GetObject("dialogTitle1.Icon")));
            this.dialogTitle1.Location = new System.Drawing.Point(0, 0);
            this.dialogTitle1.Size = new System.Drawing.Size(240, 23);
            this.dialogTitle1.Text = "Subscribe";
            // 
            // cbCityPlan
            // 
            this.cbCityPlan.Location = new System.Drawing.Point(9, 84);
            this.cbCityPlan.Size = new System.Drawing.Size(224, 101);
            this.cbCityPlan.Text = "multiSelectControl1";
            // 
            // cbSubscriptionPlan
            // 
            this.cbSubscriptionPlan.Location = new System.Drawing.Point(75, 29);
            this.cbSubscriptionPlan.Size = new System.Drawing.Size(158, 22);
            this.cbSubscriptionPlan.SelectedIndexChanged += new System.EventHandler(this.cbSubscriptionPlan_SelectedIndexChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.pwdCreateGoPass);
            this.tabPage2.Controls.Add(this.tbEmail);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.button1);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.dialogTitle2);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Size = new System.Drawing.Size(240, 193);
            this.tabPage2.Text = "tabPage2";
            // 
            // pwdCreateGoPass
            // 
            this.pwdCreateGoPass.AllowPhoneChars = false;
            this.pwdCreateGoPass.Location = new System.Drawing.Point(79, 164);
            this.pwdCreateGoPass.MaxLength = 128;
            this.pwdCreateGoPass.Numeric = false;
            this.pwdCreateGoPass.PasswordChar = '*';
            this.pwdCreateGoPass.Size = new System.Drawing.Size(154, 21);
            // 
            // tbEmail
            // 
            this.tbEmail.AllowPhoneChars = false;
            this.tbEmail.Location = new System.Drawing.Point(79, 138);
            this.tbEmail.MaxLength = 128;
            this.tbEmail.Numeric = false;
            this.tbEmail.Size = new System.Drawing.Size(154, 21);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(41, 77);
            this.button1.Size = new System.Drawing.Size(158, 23);
            this.button1.Text = "Create GoPass Account";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // dialogTitle2
            // 
            this.dialogTitle2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.dialogTitle2.Icon = ((System.Drawing.Bitmap)(resources.GetObject("dialogTitle2.Icon")));
            this.dialogTitle2.Location = new System.Drawing.Point(0, 0);
            this.dialogTitle2.Size = new System.Drawing.Size(240, 23);
            this.dialogTitle2.Text = "Handango GoPass";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label10);
            this.tabPage3.Controls.Add(this.tbEmail2);
            this.tabPage3.Controls.Add(this.tbLastName);
            this.tabPage3.Controls.Add(this.tbFirstName);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.label2);
            this.tabPage3.Controls.Add(this.label1);
            this.tabPage3.Controls.Add(this.dialogTitle3);
            this.tabPage3.Location = new System.Drawing.Point(0, 0);
            this.tabPage3.Size = new System.Drawing.Size(240, 193);
            this.tabPage3.Text = "tabPage3";
            // 
            // tbEmail2
            // 
            this.tbEmail2.AllowPhoneChars = false;
            this.tbEmail2.Location = new System.Drawing.Point(79, 115);
            this.tbEmail2.MaxLength = 128;
            this.tbEmail2.Numeric = false;
            this.tbEmail2.Size = new System.Drawing.Size(154, 21);
            // 
            // tbLastName
            // 
            this.tbLastName.AllowPhoneChars = false;
            this.tbLastName.Location = new System.Drawing.Point(79, 88);
            this.tbLastName.MaxLength = 32;
            this.tbLastName.Numeric = false;
            this.tbLastName.Size = new System.Drawing.Size(154, 21);
            // 
            // tbFirstName
            // 
            this.tbFirstName.AllowPhoneChars = false;
            this.tbFirstName.Location = new System.Drawing.Point(79, 61);
            this.tbFirstName.MaxLength = 32;
            this.tbFirstName.Numeric = false;
            this.tbFirstName.Size = new System.Drawing.Size(154, 21);
            // 
            // dialogTitle3
            // 
            this.dialogTitle3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.dialogTitle3.Icon = ((System.Drawing.Bitmap)(resources.GetObject("dialogTitle3.Icon")));
            this.dialogTitle3.Location = new System.Drawing.Point(0, 0);
            this.dialogTitle3.Size = new System.Drawing.Size(240, 23);
            this.dialogTitle3.Text = "Create GoPass (1/4)";
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.tbZip);
            this.tabPage4.Controls.Add(this.label11);
            this.tabPage4.Controls.Add(this.cbState);
            this.tabPage4.Controls.Add(this.dialogTitle4);
            this.tabPage4.Controls.Add(this.tbPhone);
            this.tabPage4.Controls.Add(this.tbCity);
            this.tabPage4.Controls.Add(this.tbAddr2);
            this.tabPage4.Controls.Add(this.tbAddr1);
            this.tabPage4.Controls.Add(this.label12);
            this.tabPage4.Controls.Add(this.label13);
            this.tabPage4.Controls.Add(this.label14);
            this.tabPage4.Controls.Add(this.label15);
            this.tabPage4.Controls.Add(this.label16);
            this.tabPage4.Location = new System.Drawing.Point(0, 0);
            this.tabPage4.Size = new System.Drawing.Size(240, 193);
            this.tabPage4.Text = "tabPage4";
            // 
            // tbZip
            // 
            this.tbZip.AllowPhoneChars = false;
            this.tbZip.Location = new System.Drawing.Point(62, 134);
            this.tbZip.MaxLength = 9;
            this.tbZip.Numeric = true;
            this.tbZip.Size = new System.Drawing.Size(171, 21);
            // 
            // cbState
            // 
            this.cbState.Location = new System.Drawing.Point(62, 107);
            this.cbState.Size = new System.Drawing.Size(48, 22);
            // 
            // dialogTitle4
            // 
            this.dialogTitle4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.dialogTitle4.Icon = ((System.Drawing.Bitmap)(resources.GetObject("dialogTitle4.Icon")));
            this.dialogTitle4.Location = new System.Drawing.Point(0, 0);
            this.dialogTitle4.Size = new System.Drawing.Size(240, 23);
            this.dialogTitle4.Text = "Create GoPass (2/4)";
            // 
            // tbPhone
            // 
            this.tbPhone.AllowPhoneChars = true;
            this.tbPhone.Location = new System.Drawing.Point(62, 160);
            this.tbPhone.MaxLength = 16;
            this.tbPhone.Numeric = true;
            this.tbPhone.Size = new System.Drawing.Size(171, 21);
            // 
            // tbCity
            // 
            this.tbCity.AllowPhoneChars = false;
            this.tbCity.Location = new System.Drawing.Point(62, 81);
            this.tbCity.MaxLength = 32;
            this.tbCity.Numeric = false;
            this.tbCity.Size = new System.Drawing.Size(171, 21);
            // 
            // tbAddr2
            // 
            this.tbAddr2.AllowPhoneChars = false;
            this.tbAddr2.Location = new System.Drawing.Point(62, 55);
            this.tbAddr2.MaxLength = 128;
            this.tbAddr2.Numeric = false;
            this.tbAddr2.Size = new System.Drawing.Size(171, 21);
            // 
            // tbAddr1
            // 
            this.tbAddr1.AllowPhoneChars = false;
            this.tbAddr1.Location = new System.Drawing.Point(62, 29);
            this.tbAddr1.MaxLength = 128;
            this.tbAddr1.Numeric = false;
            this.tbAddr1.Size = new System.Drawing.Size(171, 21);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dynamicDialogControl1);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Size = new System.Drawing.Size(240, 188);
            // 
            // SubscribeDialog
            // 
            this.Menu = this.mainMenu1;
            this.ClientSize = new System.Drawing.Size(240, 188);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Text = "Traffic";
        }
        #endregion

        private void nextButton_Click(object sender, System.EventArgs e)
        {
            // Page index 1 is the existing-account page, so passing its check ends the wizard
            // there with the flag left false. Page 5 ends it with the flag true. Any other page
            // moves on by one, which can only reach 5, because 1 and 5 never take this branch.
            if (dynamicDialogControl1.SelectedIndex == 1)
            {
                if (ValidateTabPage(dynamicDialogControl1.SelectedIndex))
                {
                    finalResponse = segment_.OKCommand.Id;
                    getToDaddyModeOn = false;
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            else if (dynamicDialogControl1.SelectedIndex == 5)
            {
                // last page
                if (ValidateTabPage(dynamicDialogControl1.SelectedIndex))
                {
                    finalResponse = segment_.OKCommand.Id;
                    getToDaddyModeOn = true;
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            else
            {
                if (ValidateTabPage(dynamicDialogControl1.SelectedIndex))
                    ShowTabPage(dynamicDialogControl1.SelectedIndex + 1);
            }
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            // Only the command id changes here. The flag keeps its false value, so Response
            // reports "n".
            finalResponse = segment_.CancelCommand.Id;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private bool ValidateTabPage(int tpage)
        {
            switch (tpage)
            {
                case 0:
                    return ValidateTabPage1();
                case 1:
                    return ValidateTabPage2();
                case 2:
                    return ValidateTabPage3();
                case 3:
                    return ValidateTabPage4();
                case 4:
                    return ValidateTabPage5();
                case 5:
                    return ValidateTabPage6();
                // An index outside 0 to 5 fails validation, so Next never moves or closes from an
                // unknown page.
                default:
                    return false;
            }
        }

        private bool ValidateTabPage1()
        {
            // Plan 0 needs exactly one city and plan 1 exactly two, while plan 2 accepts any count
            // because its list is hidden. For example, plan 1 with three cities ticked fails, and
            // so does a plan index of 3 or -1.
            int count = cbCityPlan.SelectedIndices.Count;
            if ((cbSubscriptionPlan.SelectedIndex == 0 && count == 1) ||
                (cbSubscriptionPlan.SelectedIndex == 1 && count == 2) ||
                (cbSubscriptionPlan.SelectedIndex == 2))
                return true;
            else
            {
                MessageBox.Show("You need to select the number of cities that match the account type you've chosen.", "Subscription Problem");
                cbCityPlan.Focus();
                return false;
            }
        }

        private bool ValidateTabPage2()
        {
            // Email is checked before password, and only the first empty field is reported and
            // focused. Only an empty string fails, so whitespace passes.
            if (tbEmail.Text ==  string.Empty)
            {
                MessageBox.Show("Email address is required", "Subscription Problem");
                tbEmail.Focus();
                return false;
            }
            else if (pwdCreateGoPass.Text == string.Empty)
            {
                MessageBox.Show("Password is required", "Subscription Problem");
                pwdCreateGoPass.Focus();
                return false;
            }
            return true;
        }

        private bool ValidateTabPage3()
        {
            if (tbFirstName.Text == string.Empty)
            {
                MessageBox.Show("First Name is required", "Subscription Problem");
                tbFirstName.Focus();
                return false;
            }
            else if (tbLastName.Text == string.Empty)
            {
                MessageBox.Show("Last Name is required", "Subscription Problem");
                tbLastName.Focus();
                return false;
            }
            else if (tbEmail2.Text == string.Empty)
            {
                MessageBox.Show("Email is required", "Subscription Problem");
                tbEmail2.Focus();
                return false;
            }
            return true;
        }

        private bool ValidateTabPage4()
        {
            // Checks run in order and stop at the first empty field, which gets the message and
            // the focus.
            if (tbAddr1.Text == string.Empty)
            {
                MessageBox.Show("Addr 1 is required", "Subscription Problem");
                tbAddr1.Focus();
                return false;
            }
            else if (tbCity.Text == string.Empty)
            {
                MessageBox.Show("City is required", "Subscription Problem");
                tbCity.Focus();
                return false;
            }
            else if (tbEmail2.Text == string.Empty)
            {
                MessageBox.Show("Email is required", "Subscription Problem");
                tbEmail2.Focus();
                return false;
            }
            else if (tbZip.Text == string.Empty)
            {
                MessageBox.Show("Zip is required", "Subscription Problem");
                tbZip.Focus();
                return false;
            }
            else if (tbPhone.Text == string.Empty)
            {
                MessageBox.Show("Phone is required", "Subscription Problem");
                tbPhone.Focus();
                return false;
            }
            return true;
        }

        private bool ValidateTabPage5()
        {
            // The card type combo is not part of this check; only the two text fields must be
            // non-empty.
            if (tbFirstLast.Text == string.Empty)
            {
                MessageBox.Show("Full name on Credit Card is required", "Subscription Problem");
                tbFirstLast.Focus();
                return false;
            }
            else if (tbCardNumber.Text == string.Empty)
            {
                MessageBox.Show("Card Number is required", "Subscription Problem");
                tbCardNumber.Focus();
                return false;
            }
            return true;
        }

        private bool ValidateTabPage6()
        {
            // Only the security code text is tested on this page.
            if (tbSecurityCode.Text == string.Empty)
            {
                MessageBox.Show("Security Code is required", "Subscription Problem");
                tbSecurityCode.Focus();
                return false;
            }
            return true;
        }

        private void dynamicDialogControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Index 1 is tested first because Next closes the dialog there. The last page's label
            // follows TabPages.Count, but nextButton_Click tests the literal 5, so the two must
            // agree if pages are added or removed.
            if (dynamicDialogControl1.SelectedIndex == 1)
                nextButton.Text = "Finish";
            else if (dynamicDialogControl1.SelectedIndex == dynamicDialogControl1.TabPages.Count-1)
                nextButton.Text = "Submit";
            else
                nextButton.Text = "Next";
        }

        #region ControlProvider Interface Methods
        public MessageResponseSegment2 Response
        {
            get
            {
                // Item 1 is overwritten on every read of Response, so the flag value sent is the
                // one set by the final Next.
                EditItem ei = (EditItem) segment_.GetItem(1);
                ei.Text = getToDaddyModeOn ? "y" : "n";
                return segment_.GetResponse(finalResponse);
            }
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Jumps to the new-account pages without validating the email and password fields on
            // page 1.
            ShowTabPage(2);
        }

        private void ShowTabPage(int tabNumber)
        {
            // Setting the index raises SelectedIndexChanged, which updates the Next button text
            // before the page's initial focus is set.
            dynamicDialogControl1.SelectedIndex = tabNumber;
            SetInitialFocus(tabNumber);
        }

        #endregion

        private void cbSubscriptionPlan_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateCityPlanVisibility();
            // we just changed subscription plans, clear the multi-select control
            cbCityPlan.ClearSelection();
        }

        /// <summary>
        /// Shows the city list only for the plans that need cities chosen.
        /// </summary>
        private void UpdateCityPlanVisibility()
        {
            // Indexes 0 and 1 are the plans with a required city count. Index 2, or no selection
            // at -1, hides the list together with its label.
            if (cbSubscriptionPlan.SelectedIndex == 0 || cbSubscriptionPlan.SelectedIndex == 1)
            {
                this.cbCityPlan.Visible = true;
                label5.Visible = true;
            }
            else
            {
                this.cbCityPlan.Visible = false;
                label5.Visible = false;
            }
        }
    }
}
