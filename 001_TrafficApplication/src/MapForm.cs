/*
 * Runs the main traffic map window. At start it loads a stored map and the user's settings, shows
 * incidents on a MapControl, and sends all server traffic through one CommsHandler. doRefresh and
 * handleMessageResponse queue requests after security writes its private key into the message. The
 * handler's commenced, error and completed events disable and re-enable the menu. A completed
 * response is walked segment by segment to replace the key, the incidents or the map, or to show a
 * server dialog whose answer is sent back. changeMap applies each new map and sets the menus to
 * match whether a city is present.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using TrafficComms;
using TrafficComms.Incident;
using USMapSupport;
using USMapGraphics;
using TrafficApplication.DynamicDialog;

#endregion

namespace TrafficApplication
{
    /// <summary>
    /// Main map window for Traffic
    /// </summary>
    public partial class MapForm : System.Windows.Forms.Form
    {
        #region member variables

        /// <summary>
        /// Shared by every request; the event handlers read its Response and CommsError after each
        /// request ends.
        /// </summary>
        private CommsHandler comms = null;
        private bool doingRefresh = false;
        private MapControl map = null;
        /// <summary>
        /// Kept so IncidentClicked can turn the control's clicked indices back into incident
        /// objects; it stays null until the first incident segment arrives.
        /// </summary>
        private PalmIncidentDataSegment incidents = null;
        private SecuritySettings security = new SecuritySettings();
        private Preferences preferences = new Preferences();
        /// <summary>
        /// Its Tick is wired once in the constructor; configureCommsFromPreferences only sets its
        /// interval and turns it on or off.
        /// </summary>
        private Timer refreshTimer = new Timer();
        private System.DateTime licenceExpiry;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem mainMenu_Refresh;
        private System.Windows.Forms.MenuItem mainMenu_MenuMenu;
        private System.Windows.Forms.MenuItem mainMenu_MenuRefresh;
        private System.Windows.Forms.MenuItem mainMenu_MenuSeperator1;
        private System.Windows.Forms.MenuItem mainMenu_MenuZoomIn;
        private System.Windows.Forms.MenuItem mainMenu_MenuZoomOut;
        private System.Windows.Forms.MenuItem mainMenu_MenuSep2;
        private System.Windows.Forms.MenuItem mainMenu_MenuMyMapSetHome;
        private System.Windows.Forms.MenuItem mainMenu_MenuMyMapEdit;
        private System.Windows.Forms.MenuItem mainMenu_MenuPreferences;
        private System.Windows.Forms.MenuItem mainMenu_MenuOptionsSep1;
        private System.Windows.Forms.MenuItem mainMenu_MenuUpdateReg;
        private System.Windows.Forms.MenuItem mainMenu_MenuMyAccount;
        private System.Windows.Forms.MenuItem mainMenu_MenuChange;
        private System.Windows.Forms.MenuItem mainMenu_MenuOptionsSep3;
        private System.Windows.Forms.MenuItem mainMenu_MenuAbout;
        private System.Windows.Forms.MenuItem mainMenu_MenuOptionsSep4;
        private System.Windows.Forms.MenuItem mainMenu_MenuHelp;
        private System.Windows.Forms.MenuItem mainMenu_MenuOptions;
        private System.Windows.Forms.MenuItem mainMenu_MenuWideView;
        private System.Windows.Forms.Label noCityLabel;
        private System.Windows.Forms.MenuItem mainMenu_MenuSep3;
        private System.Windows.Forms.MenuItem mainMenu_MenuSep4;
        private System.Windows.Forms.MenuItem mainMenu_MenuSupport;
        private System.Windows.Forms.MenuItem mainMenu_MenuBookmarks;
        private System.Windows.Forms.MenuItem mainMenu_MenuNoBookmarks;


        #endregion

        /// <summary>
        /// Entry point
        /// </summary>
        static void Main()
        {
            Application.Run(new MapForm());
        }

        /// <summary>
        /// Default constructor
        /// Initialises UI elements and class members
        /// </summary>
        public MapForm() :
            base()
        {
            // Runs first so that changeMap can reach noCityLabel and the menu items it hides,
            // shows and enables.
            this.InitializeComponent();

            // The control is sized to the form's client area before any map is loaded; changeMap later
            // only toggles its visibility.
            map = new MapControl();
            map.Size = this.ClientSize;
            map.IncidentClicked += new MapControl.IncidentClickedEventHandler( IncidentClicked );

            comms = new CommsHandler( this );
            comms.RequestCompleted += new System.EventHandler( RequestCompletedEvent );
            comms.RequestError += new System.EventHandler( RequestErrorEvent );
            comms.RequestCommenced += new System.EventHandler( RequestCommencedEvent );
            comms.UsingSecureComms = true;
            comms.UsingDevelopmentServer = false;

            // Both stores are loaded before the next two calls, which read them; otherwise the
            // timer, proxy and user agent would be built from the defaults.
            security.load();
            
            preferences.Load();
            
            this.configureCommsFromPreferences();
            this.setUserAgent();

            // A missing map.bin gives null here, and changeMap then shows the no-city label
            // instead of the map.
            Map fileMap = readMapFile();

            changeMap( fileMap );

            refreshTimer.Tick += new EventHandler(timerFired);

            this.Controls.Add(map);
        }

        /// <summary>
        /// Returns null when map.bin does not exist, so a first run starts with no city. Otherwise
        /// it reads the whole file into memory and hands it to Map.Load, whose exceptions are not
        /// caught here.
        /// </summary>
        private Map readMapFile() 
        {
            string name = Utility.GetFullPath( "map.bin" );
                
            Map map = null;

            if ( File.Exists( name ) )
            {
                using ( FileStream fs = new FileStream( name, FileMode.Open) )
                {
                    map = new Map();

                    byte[] data = new byte[fs.Length];
                    fs.Read( data, 0, (int)fs.Length );
                    map.Load( data );
                }
            }

            return map;
        }

        /// <summary>
        /// Stores the raw map segment bytes, the same form that readMapFile passes to Map.Load at
        /// the next start.
        /// </summary>
        private void writeMapFile( byte[] mapData )
        {
            string name = Utility.GetFullPath( "map.bin" );

            // Create truncates, so no bytes of a longer previous map stay after the new one.
            using ( FileStream fs = new FileStream( name, FileMode.Create) )
            {
                fs.Write( mapData, 0, mapData.Length );
            }
        }

        #region overrides

        /// <summary>
        /// For cleanup
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            map.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region UI stuff

        /// <summary>
        /// Builds a two-entry menu bar: a Refresh item whose text filterMenu switches to Change
        /// City, and a Menu submenu holding the other commands. Items whose text is "-" are drawn
        /// as separators.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.mainMenu_Refresh = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuMenu = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuRefresh = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuSeperator1 = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuZoomIn = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuZoomOut = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuWideView = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuSep2 = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuBookmarks = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuNoBookmarks = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuMyMapSetHome = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuMyMapEdit = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuSep3 = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuOptions = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuPreferences = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuOptionsSep1 = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuUpdateReg = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuMyAccount = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuChange = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuOptionsSep3 = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuSupport = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuOptionsSep4 = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuAbout = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuSep4 = new System.Windows.Forms.MenuItem();
            this.mainMenu_MenuHelp = new System.Windows.Forms.MenuItem();
            this.noCityLabel = new System.Windows.Forms.Label();

            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.mainMenu_Refresh);
            this.mainMenu.MenuItems.Add(this.mainMenu_MenuMenu);

            // 
            // mainMenu_Refresh
            // 
            this.mainMenu_Refresh.Text = "Refresh";
            this.mainMenu_Refresh.Click += new System.EventHandler(this.MainMenu_RefreshClick);

            #region options menu

            // 
            // menuMenu
            // 
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuRefresh);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuSeperator1);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuZoomIn);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuZoomOut);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuWideView);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuSep2);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuBookmarks);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuMyMapSetHome);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuMyMapEdit);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuSep3);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuOptions);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuSep4);
            this.mainMenu_MenuMenu.MenuItems.Add(this.mainMenu_MenuHelp);

            this.mainMenu_MenuMenu.Text = "Menu";

            // 
            // menuItemRefresh
            // 
            this.mainMenu_MenuRefresh.Text = "Refresh";
            this.mainMenu_MenuRefresh.Click += new System.EventHandler(this.Menu_RefreshClick);

            // 
            // menuSeperator1
            // 
            this.mainMenu_MenuSeperator1.Text = "-";

            // 
            // menuZoomIn
            // 
            this.mainMenu_MenuZoomIn.Text = "Zoom In";
            this.mainMenu_MenuZoomIn.Click += new System.EventHandler(this.Menu_ZoomInClick);

            // 
            // MenuZoomOut
            // 
            this.mainMenu_MenuZoomOut.Text = "Zoom Out";
            this.mainMenu_MenuZoomOut.Click += new System.EventHandler(this.Menu_ZoomOutClick);

            // 
            // menuWideView
            // 
            this.mainMenu_MenuWideView.Text = "Wide View";
            this.mainMenu_MenuWideView.Click += new System.EventHandler(this.Menu_WideViewClick);

            // 
            // menuSep
            // 
            this.mainMenu_MenuSep2.Text = "-";

            // 
            // menuBookmarks
            // 
            this.mainMenu_MenuBookmarks.MenuItems.Add(this.mainMenu_MenuNoBookmarks);
            this.mainMenu_MenuBookmarks.Text = "Goto Bookmark";
            this.mainMenu_MenuNoBookmarks.Text = "(no bookmarks)";

            // 
            // menuAddBookmark
            // 
            this.mainMenu_MenuMyMapSetHome.Text = "Add Bookmark...";
            this.mainMenu_MenuMyMapSetHome.Click += new System.EventHandler(this.Menu_SetBookmarkClick);

            // 
            // menuEditBookmarks
            // 
            this.mainMenu_MenuMyMapEdit.Text = "Edit Bookmarks...";
            this.mainMenu_MenuMyMapEdit.Click += new System.EventHandler(this.MainMenu_EditBookmarkClick);

            // 
            // menuSep
            // 
            this.mainMenu_MenuSep3.Text = "-";

            #region options
            // 
            // menuItemPreferences
            // 
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuPreferences);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuOptionsSep1);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuUpdateReg);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuMyAccount);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuChange);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuOptionsSep3);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuSupport);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuOptionsSep4);
            this.mainMenu_MenuOptions.MenuItems.Add(this.mainMenu_MenuAbout);
            this.mainMenu_MenuOptions.Text = "Options";

            // 
            // menuItemReRegister
            // 
            this.mainMenu_MenuUpdateReg.Text = "Re-register...";
            this.mainMenu_MenuUpdateReg.Click += new System.EventHandler(this.MainMenu_ProfileClick);

            //
            // menuOptionsSep
            //
            this.mainMenu_MenuOptionsSep1.Text = "-";

            // 
            // menuItemMyAccount
            // 
            this.mainMenu_MenuMyAccount.Text = "My Account...";
            this.mainMenu_MenuMyAccount.Click += new System.EventHandler(this.MainMenu_AccountClick);

            // 
            // menuItemChangeMarket
            // 
            this.mainMenu_MenuChange.Text = "Change City...";
            this.mainMenu_MenuChange.Click += new System.EventHandler(this.MainMenu_MapChangeClick);


            // 
            // menuOptionsSep
            //
            this.mainMenu_MenuOptionsSep3.Text = "-";

            // 
            // menuSupport
            // 
            this.mainMenu_MenuSupport.Text = "Support...";
            this.mainMenu_MenuSupport.Click += new System.EventHandler(this.MainMenu_SupportClick);

            // 
            // menuOptionsSep
            //
            this.mainMenu_MenuOptionsSep4.Text = "-";

            // 
            // menuItemAbout
            // 
            this.mainMenu_MenuAbout.Text = "About Traffic...";
            this.mainMenu_MenuAbout.Click += new System.EventHandler(this.MainMenu_AboutClick);

            // 
            // menuSep
            //
            this.mainMenu_MenuSep4.Text = "-";

            // 
            // menuItemHelp
            // 
            this.mainMenu_MenuHelp.Text = "Help...";
            this.mainMenu_MenuHelp.Click += new System.EventHandler(this.MainMenu_HelpClick);

            this.mainMenu_MenuPreferences.Text = "Preferences...";
            this.mainMenu_MenuPreferences.Click += new System.EventHandler(this.MainMenu_PreferencesClick);




            #endregion

            #endregion

            // 
            // LabelNoCity
            // 
            this.noCityLabel.Font = new System.Drawing.Font("Tahoma", (float)10, System.Drawing.FontStyle.Regular);
            this.noCityLabel.Location = new System.Drawing.Point(68, 84);
            this.noCityLabel.Size = new System.Drawing.Size(104, 20);
            this.noCityLabel.Text = "No City Selected";

            // 
            // MapForm
            // 
            this.ClientSize = new System.Drawing.Size(240, 188);
            this.Controls.Add(this.noCityLabel);
            this.Menu = this.mainMenu;
            this.Text = "Traffic";
        }

        #endregion

        #region Event Handling

        private void RequestCommencedEvent( object sender, System.EventArgs e )
        {
            // The menus stay disabled and the wait cursor stays up until the error or completed
            // event re-enables them, so the menus cannot start a second request meanwhile.
            menuDisable();
        }

        private void RequestErrorEvent( object sender, System.EventArgs e )
        {
            menuEnable();
            CommsErrorEventArgs args = comms.CommsError;
            if ( !args.SilentFail  )
            {
                MessageBox.Show( "Communication Failure" );
            }
        }

        private void RequestCompletedEvent( object sender, System.EventArgs e )
        {
            menuEnable();

            TrafficComms.Message response = comms.Response;

            // One response can hold several segments. Each is dispatched by its identity in
            // arrival order, and identities not listed are skipped. Because of this order, a key
            // segment that comes before a dialog segment is saved before the dialog's reply is
            // signed.
            SegmentIterator iterator = response.getSegmentIterator();
            Segment segment = iterator.next();

            while ( segment != null )
            {
                switch ( segment.Identity )
                {
                    case 9:

                        readSecurityKeySegment( segment );
                        break;

                    case 103:
                        handleMessageResponse( segment );
                        break;

                    case 102:
                        licenceExpiry = DateTime.Now;
                        replaceIncidents( segment );
                        break;

                    case 12:

                        replaceMap( segment );
                        break;
                    default:
                        break;
                }
                segment = iterator.next();
            }
        }
        /// <summary>
        /// Parses and applies the map before anything is written. If Map.Load or changeMap throws,
        /// writeMapFile is never reached and map.bin keeps the previous map.
        /// </summary>
        private void replaceMap( Segment segment )
        {
            Map map = new Map();
            map.Load( segment.getBytes() );

            changeMap( map );
            writeMapFile( segment.getBytes() );
        }
        private void replaceIncidents( Segment segment )
        {
            // The new segment replaces all earlier incidents. The same object is kept in the
            // field, so IncidentClicked indexes into the incidents the control draws.
            incidents = new PalmIncidentDataSegment( segment );
            
            map.IncidentData = incidents;

        }

        /// <summary>
        /// Turns a server message into a modal dialog chosen by DialogChooser, then sends that
        /// dialog's Response segment back as a Response request. The reply is queued only when the
        /// private key could be written into the builder. Any exception, including one raised while
        /// building the dialog, ends in a message box and is not passed on to
        /// RequestCompletedEvent.
        /// </summary>
        private void handleMessageResponse( Segment segment )
        {
            MessageSegment2 message = null;

            try
            {
                message = new MessageSegment2( segment );
                
                Form theForm = DialogChooser.Create( message );

                if ( theForm != null )
                {
                    // ShowDialog blocks inside the completed-request handler, so later segments of
                    // the same response wait until the user closes this dialog.
                    theForm.ShowDialog();

                    MessageBuilder messageBuilder = new MessageBuilder();
                    TrafficDialogInterface tdi = theForm as TrafficDialogInterface;
                    messageBuilder.WriteSegment( tdi.Response );

                    if ( security.getPrivateKey( messageBuilder ) )
                    {
                        comms.QueueRequest( messageBuilder.getMessage(), CommsHandler.RequestType.Response, false );
                    }
                    else
                        MessageBox.Show( "Failed generating response" );
                }
                else
                    MessageBox.Show( "Unrecognised message " + message.Name );
            }
            catch ( Exception ex )
            {
                MessageBox.Show( "Error processing message " + ex.Message );
            }
        }

        /// <summary>
        /// Reads a city code and then a key, in that order, and stores them with the current
        /// registration and market. The user agent is rebuilt after the try block even when reading
        /// failed, so it shows whatever security now holds.
        /// </summary>
        private void readSecurityKeySegment( Segment segment )
        {
            BigEndianBinaryReader dataStream = (BigEndianBinaryReader)segment.openDataInputStream();
            try
            {
                string cityCode = dataStream.ReadUTF();
                string key = dataStream.ReadUTF();
                security.setPrivateKey( cityCode, key, security.Registration, security.Market );
                security.save();
            }
            catch
            {
                MessageBox.Show( "failed to process security key" );
            }
            finally
            {
                if ( dataStream != null )
                    dataStream.Close();
            }
            this.setUserAgent();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only the four arrow keys scroll the map. base.OnKeyDown runs for every key, scrolled
            // or not.
            if ( e.KeyCode == Keys.Up )
            {
                map.ScrollUp();
            }
            else if ( e.KeyCode == Keys.Down )
            {
                map.ScrollDown();
            }
            else if ( e.KeyCode == Keys.Left )
            {
                map.ScrollLeft();
            }
            else if ( e.KeyCode == Keys.Right )
            {
                map.ScrollRight();
            }
            base.OnKeyDown( e );
        }

        /// <summary>
        /// Shows the disclaimer before any startup refresh. Cancel closes the form and skips both
        /// the refresh and base.OnLoad, so the form's Load handlers never run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            bool killed = false;

            if ( preferences.ShowDisclaimer )
            {
                Form disclaimer = new LegalNotice();
                DialogResult result = disclaimer.ShowDialog();

                if ( result == DialogResult.Cancel )
                {
                    // Closed once loading is over: a form closed while it loads cannot finish
                    // showing under Mono.
                    BeginInvoke( new MethodInvoker( Close ) );
                    killed = true;
                }
                else
                {
                    // clear the flag if the user 
                    // has agreed to the disclaimer
                    preferences.ShowDisclaimer = false;
                    preferences.Save();
                }
            }


            if ( !killed )
            {
                // download incidents at startup if requested
                if ( preferences.StartupRefresh )
                {
                    // Uses the same silent flag as timerFired, and differs from the Refresh menu,
                    // which passes false.
                    doRefresh( string.Empty, true );
                }

                base.OnLoad(e);
            }
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Any typed character may be a bookmark shortcut. gotoBookmark ignores null, so a key
            // with no bookmark does nothing beyond base.OnKeyPress.
            MapBookmark bookmark = (MapBookmark)BookmarkManager.getManager().GetAssociatedShortcutKey( e.KeyChar );
            gotoBookmark( bookmark );
            
            base.OnKeyPress(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            comms.Exit();
            base.OnClosed(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            // While another window, such as one of this form's modal dialogs, is in front, the map
            // control is told to ignore keys; OnActivated clears the flag when the form comes
            // back.
            this.map.disableKeys = true;
            base.OnDeactivate(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            map.disableKeys = false;
            base.OnActivated(e);
        }



        #endregion

        #region menu handling
        private void Menu_ZoomInClick(object sender, EventArgs e) 
        {
            // Wide View calls ZoomOut with true instead. After each step the zoom items are
            // recomputed from the control's CanZoomIn and CanZoomOut.
            this.map.ZoomIn( false );
            menuZoomEnable();
        }

        private void Menu_ZoomOutClick(object sender, EventArgs e) 
        {
            this.map.ZoomOut( false );
            menuZoomEnable();
        }

        private void Menu_RefreshClick(object sender, EventArgs e) 
        {
            this.doRefresh( string.Empty, false );
        }

        private void MainMenu_EditBookmarkClick(object sender, EventArgs e) 
        {
            EditBookmarks popupForm = new EditBookmarks( BookmarkManager.getManager() );
            popupForm.ShowDialog();
            
            updateMyMapMenu();
        }
        
        private void Menu_WideViewClick(object sender, EventArgs e) 
        {
            // Sets the zoom items directly instead of through menuZoomEnable: Zoom Out is turned
            // off and Zoom In on, as for the widest view.
            this.map.ZoomOut( true );
            this.mainMenu_MenuZoomOut.Enabled = false;
            this.mainMenu_MenuZoomIn.Enabled  = true;
        }
        
        private void Menu_SetBookmarkClick(object sender, EventArgs e) 
        {
            setHomeCity();
        }
        
        private void MainMenu_AboutClick(object sender, EventArgs e)
        {
            AboutForm about = new AboutForm( licenceExpiry );
            about.ShowDialog();
        }
        private void MainMenu_PreferencesClick(object sender, EventArgs e)
        {
            PreferencesForm form = new PreferencesForm( preferences );
            DialogResult result = form.ShowDialog();

            if ( result == DialogResult.OK )
            {
                // The dialog works on this form's own Preferences instance. Only an OK result
                // reapplies the timer and proxy from it.
                this.configureCommsFromPreferences();
            }
        }

        private void MainMenu_ProfileClick(object sender, EventArgs e)
        {
            // A non-empty word makes doRefresh add a response segment and queue a Response request
            // instead of an incident refresh. The same holds for "account" and "map" below.
            this.doRefresh( "register", false );
        }

        private void MainMenu_AccountClick(object sender, EventArgs e)
        {
            this.doRefresh( "account", false );
        }

        private void MainMenu_MapChangeClick(object sender, EventArgs e)
        {
            this.doRefresh( "map", false );
        }
        private void MainMenu_HelpClick(object sender, EventArgs e)
        {
            Utility.CreateProcess( "peghelp.exe", "\\Windows\\Traffic.htm#Main_Contents", null );

        }
        private void MainMenu_SupportClick(object sender, EventArgs e)
        {
            SupportForm form = new SupportForm();
            form.ShowDialog();
        }
        private void MainMenu_RefreshClick(object sender, EventArgs e)
        {
            // The soft key's text, set by filterMenu, picks the action. With a map loaded it
            // refreshes incidents; without one it asks the server for a map.
            if ( this.mainMenu_Refresh.Text == "Refresh" )
                this.Menu_RefreshClick( sender, e );
            else
                this.MainMenu_MapChangeClick( sender, e );

        }

        #region handle bookmarks

        /// <summary>
        /// Handles every item that updateMyMapMenu builds. The bookmark is looked up by the item's
        /// text, so bookmark names act as keys within the loaded map.
        /// </summary>
        private void MainMenu_MyMapClick(object sender, EventArgs e)
        {
            MenuItem pressed = sender as MenuItem;
            
            foreach (MenuItem item in pressed.Parent.MenuItems)
            {
                if ( pressed == item )
                {
                    MapBookmark bookmark = BookmarkManager.getManager().find( item.Text ) as MapBookmark;

                    gotoBookmark( bookmark );
                }
            }
        }

        /// <summary>
        /// Adds a bookmark for the shown map at the current centre and zoom level. An empty name
        /// adds nothing; a name already used on this map is told to the user and adds nothing.
        /// The chosen shortcut key is taken from any other bookmark that holds it.
        /// </summary>
        private void setHomeCity()
        {
            BookmarkManager manager = BookmarkManager.getManager();
            DefineBookmark form = new DefineBookmark( Bookmark.MAX_NAME_LENGTH, manager.GetAvailableShortcuts() );

            if ( form.ShowDialog() != DialogResult.OK || form.BookmarkName == string.Empty )
                return;

            USMapSupport.Point centre = this.map.CenterLocation;
            MapBookmark bookmark = new MapBookmark( form.BookmarkName, this.map.MapId, this.map.ZoomLevel, centre.X, centre.Y, -1, form.MakeDefault );

            if ( !manager.add( bookmark ) )
            {
                MessageBox.Show( "A bookmark named " + form.BookmarkName + " already exists for this map." );
                return;
            }
            manager.setShortcut( bookmark.getName(), form.ShortcutKey );
            manager.save();
            updateMyMapMenu();
        }

        private void gotoBookmark( MapBookmark bookmark ) 
        {
            if ( bookmark != null )
            {
                // At zoom level 0 the zoom items are set as Wide View sets them: out off, in on.
                // Other levels leave the menu state unchanged.
                if ( bookmark.ZoomLevel == 0 ) 
                {
                    mainMenu_MenuZoomOut.Enabled = false;
                    mainMenu_MenuZoomIn.Enabled = true;
                }
                this.map.Configure( bookmark.X, bookmark.Y, bookmark.ZoomLevel );
            }
        }

        #endregion

        #endregion

        #region internal helper methods
        /// <summary>
        /// the regular-interval refresh: a silent incident refresh, like the startup one
        /// </summary>
        private void timerFired( object sender, EventArgs e )
        {
            doRefresh( string.Empty, true );
        }

        private void configureCommsFromPreferences()
        {
            if ( preferences.RegularRefresh )
            {
                // Preferences store minutes and Timer.Interval takes milliseconds, so the default
                // of 15 gives 15 * 60000 = 900000.
                this.refreshTimer.Interval = preferences.RegularRefreshInterval * 60000;
                this.refreshTimer.Enabled = true;
            }
            else
            {
                this.refreshTimer.Enabled = false;
            }
            
            // The proxy is reconfigured on every call, whether or not the timer settings changed.
            comms.ConfigureProxy( preferences.UseProxy, preferences.ProxyServer, preferences.ProxyHTTPPort );
        }

        /// <summary>
        /// Builds one request: the private key first, then, if text is not empty, a response
        /// segment carrying text with the value 0. An empty text makes a Refresh request and any
        /// other text a Response request. When getPrivateKey returns false, nothing is queued and
        /// the user is not told.
        /// </summary>
        private void doRefresh( string text, bool silentFail ) 
        {
            MessageBuilder messageBuilder = new MessageBuilder();

            if ( security.getPrivateKey( messageBuilder ) )
            {
                if ( text != string.Empty )
                {
                    MessageResponseSegment2 response = new MessageResponseSegment2( text, 0 );
                    messageBuilder.WriteSegment( response );
                }
                comms.QueueRequest( messageBuilder.getMessage(), text==string.Empty ? CommsHandler.RequestType.Refresh : CommsHandler.RequestType.Response, silentFail );
            }
        }

        /// <summary>
        /// re-enable the menu
        /// </summary>
        private void menuEnable()
        {
            Cursor.Current = Cursors.Default;
            mainMenu_MenuMenu.Enabled = true;
            mainMenu_Refresh.Enabled = true;
        }

        private void menuDisable()
        {
            Cursor.Current = Cursors.WaitCursor;
            mainMenu_MenuMenu.Enabled = false;
            mainMenu_Refresh.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the Goto Bookmark submenu from scratch, with one item per bookmark in the
        /// manager's enumeration order. With no bookmarks it adds a copy of the placeholder text
        /// that has no Click handler, so choosing it does nothing.
        /// </summary>
        private void updateMyMapMenu()
        {
            mainMenu_MenuBookmarks.MenuItems.Clear();
            
            if ( BookmarkManager.getManager().getBookmarkCount() > 0 )
            {
                foreach( Bookmark bookmark in BookmarkManager.getManager() )
                {
                    MenuItem item = new MenuItem();
                    item.Text = bookmark.getName();
                    item.Click += new EventHandler(MainMenu_MyMapClick);
                    mainMenu_MenuBookmarks.MenuItems.Add( item );
                }
            }
            else
            {
                MenuItem item = new MenuItem();
                item.Text = mainMenu_MenuNoBookmarks.Text;
                mainMenu_MenuBookmarks.MenuItems.Add( item );
            }
        }

        /// <summary>
        /// whether a map is shown; without one no zoom is possible
        /// </summary>
        private bool b()
        {
            return this.map.MapId != Map.EMPTY_MAP_ID;
        }

        private void menuZoomEnable() 
        {
            // With no map loaded, both items are off whatever the control reports.
            this.mainMenu_MenuZoomIn.Enabled  = b() && this.map.CanZoomIn();
            this.mainMenu_MenuZoomOut.Enabled = b() && this.map.CanZoomOut();
        }
        /// <summary>
        /// apply new map data to the map control
        /// </summary>
        /// <param name="mapData">
        /// new map
        /// </param>
        private void changeMap( Map mapData )
        {
            // A null map, as readMapFile returns when map.bin is missing, or a map with id -1
            // counts as no city. In that case the control is hidden and filterMenu turns the soft
            // key into Change City.
            if ( mapData != null && mapData.GetId() != -1 )
            {
                this.noCityLabel.Visible = false;
                this.map.MapSource = mapData;
                this.map.Visible = true;
                filterMenu( true );
                // The map id is saved as the market, and that id's bookmarks are loaded before the
                // home bookmark is looked up.
                security.Market = mapData.GetId();
                security.save();

                BookmarkManager.getManager().load( mapData.GetId() );
                
                MapBookmark home = BookmarkManager.getManager().getHome() as MapBookmark;

                if ( home != null ) 
                {
                    // ResetZoom runs in both branches, so a home bookmark is applied from the
                    // reset view; without a home bookmark the map stays reset.
                    map.ResetZoom();
                    gotoBookmark(home);
                }
                else
                    map.ResetZoom();

            }
            else
            {
                this.noCityLabel.Visible = true;
                this.map.Visible = false;
                this.filterMenu( false );
            }

            // Both calls run for either branch. menuZoomEnable comes after filterMenu so it can
            // turn back off any zoom item that filterMenu just enabled and that the control cannot
            // perform.
            this.updateMyMapMenu();
            this.menuZoomEnable();
        }

        /// <summary>
        /// Switches the soft key between Refresh and Change City and enables or disables the listed
        /// map-dependent items together. MainMenu_RefreshClick reads this text back to choose its
        /// action.
        /// </summary>
        private void filterMenu( bool enable )
        {
            this.mainMenu_Refresh.Text = enable ? "Refresh" : "Change City";
            this.mainMenu_MenuRefresh.Enabled = enable;
            this.mainMenu_MenuZoomIn.Enabled  = enable;
            this.mainMenu_MenuZoomOut.Enabled = enable;
            this.mainMenu_MenuWideView.Enabled = enable;
            this.mainMenu_MenuMyMapSetHome.Enabled = enable;
            this.mainMenu_MenuMyMapEdit.Enabled = enable;
            this.mainMenu_MenuBookmarks.Enabled = enable;
        }
        
        private void setUserAgent()
        {    
            // Joins fields with "/" in a fixed order ending with the city code and the private
            // key. The agent therefore goes stale when the key changes and must be rebuilt then,
            // as readSecurityKeySegment does.
            String userAgent = 
                "Device_Traffic_WinMo" + "/" +
                Utility.PlatformName + "/" +
                Utility.OemInfo + "/"+
                Assembly.GetExecutingAssembly().GetName().Version.ToString() + "/"+
                Utility.GetGUID() + "/" +
                security.CityCode + "/" +
                security.PrivateKey;
            comms.UserAgent = userAgent;
        }

        #endregion 

        #region map event handlers

        /// <summary>
        /// called when a click has been registered in the map control at an icident
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void IncidentClicked( object sender, MapControl.IncidentClickedEventArgs args )
        {
            // args.indices are positions in incidents.Incidents. MessageListForm shows one
            // incident per index, and the using block disposes the form once the modal dialog
            // closes.
            using ( MessageListForm messageForm = new MessageListForm( this.incidents.Incidents, args.indices ) )
                messageForm.ShowDialog();
        }

        #endregion event handlers



    }
}
