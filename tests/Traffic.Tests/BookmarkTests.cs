/*
 * Drives the bookmark menus of a running map form and checks the results through the static
 * BookmarkManager.getManager. Each fact hands its body to Ui.Run. That body starts the application
 * on a built city map and adds bookmarks with the Add helper, which fills the define dialog from a
 * Ui.When handler. It then reads the bookmarks back through the manager, including after the form
 * is disposed and a new one is opened.
 */
using System.Linq;
using System.Windows.Forms;
using TrafficApplication;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J9 add, J10 go to, J11 edit bookmarks, through the main form's menus.
    /// </summary>
    public class BookmarkTests
    {
        /// <summary>
        /// The handler is registered before the click, so it is waiting when the menu item opens
        /// the define dialog. The combo index is shortcut + 1, so shortcut -1 selects index 0 and
        /// shortcut 3 selects index 4.
        /// </summary>
        static void Add(MapForm form, string name, int shortcut, bool makeDefault)
        {
            Ui.When<DefineBookmark>(dialog =>
            {
                Ui.Get<TextBox>(dialog, "nameTextBox").Text = name;
                Ui.Get<ComboBox>(dialog, "shortcutComboBox").SelectedIndex = shortcut + 1;
                Ui.Get<CheckBox>(dialog, "homeCheckBox").Checked = makeDefault;
                dialog.Close();
            });
            Ui.Click(form, "mainMenu_MenuMyMapSetHome");
        }

        /// <summary>
        /// The as cast yields null both when nothing is found under the name and when what is found
        /// is not a MapBookmark.
        /// </summary>
        static MapBookmark Find(string name)
        {
            return BookmarkManager.getManager().find(name) as MapBookmark;
        }

        [Fact]
        public void AddedBookmarksAreStoredAtTheViewAndReachedByMenuKeyAndDefault() { Ui.Run(AddedBookmarksAreStoredAtTheViewAndReachedByMenuKeyAndDefaultOnTheUiThread); }

        void AddedBookmarksAreStoredAtTheViewAndReachedByMenuKeyAndDefaultOnTheUiThread()
        {
            using (Program.Running app = Program.Start(null, Program.City()))
            {
                MapForm form = app.Form;
                MapControl map = Program.Map(form);
                // The center recorded after the Left key is the point the go-to menu item must
                // later bring the map back to.
                Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.Left));
                USMapSupport.Point west = map.CenterLocation;
                Add(form, "West", 3, true);

                MapBookmark bookmark = Find("West");
                Assert.Equal(west.X, bookmark.X);
                Assert.Equal(west.Y, bookmark.Y);
                Assert.Equal(1, bookmark.ZoomLevel);
                Assert.Equal(3, bookmark.ShortcutKey);
                Assert.True(bookmark.Home);

                // An empty name adds nothing; a name used already is refused with a message.
                Add(form, "", -1, false);
                                // Message boxes are answered from here on, and index 0 of the
                                // recorded boxes must then be the duplicate-name refusal.
                                Ui.AnswerMessageBoxes();
                // Moving right before the duplicate add means an accepted overwrite would change
                // West's X, which the check two lines down rules out.
                Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Add(form, "West", 5, false);
                Assert.Contains("already exists", Ui.MessageBoxes[0]);
                Assert.Equal(1, BookmarkManager.getManager().getBookmarkCount());
                Assert.Equal(west.X, Find("West").X);

                // A second bookmark takes the shortcut over.
                Add(form, "East", 3, false);
                Assert.Equal(-1, Find("West").ShortcutKey);
                Assert.Equal(3, Find("East").ShortcutKey);

                MenuItem goTo = Ui.Get<MenuItem>(form, "mainMenu_MenuBookmarks");
                Assert.Equal(2, goTo.MenuItems.Count);
                Assert.Equal("West", goTo.MenuItems[0].Text);
                // The map is at East's center here, so clicking the first go-to item must return
                // it to the West center.
                goTo.MenuItems[0].PerformClick();
                Assert.Equal(west, map.CenterLocation);

                // The character '3' reaches the bookmark whose ShortcutKey is 3, which is now
                // East.
                Ui.Call(form, "OnKeyPress", new KeyPressEventArgs('3'));
                Assert.Equal(Find("East").X, map.CenterLocation.X);
            }

            // The default bookmark is where the map opens next time.
            using (Program.Running again = new Program.Running(new MapForm()))
                Assert.Equal(Find("West").X, Program.Map(again.Form).CenterLocation.X);
        }

        [Fact]
        public void EditBookmarksRenamesDeletesAndSavesWhenClosed() { Ui.Run(EditBookmarksRenamesDeletesAndSavesWhenClosedOnTheUiThread); }

        void EditBookmarksRenamesDeletesAndSavesWhenClosedOnTheUiThread()
        {
            using (Program.Running app = Program.Start(null, Program.City()))
            {
                MapForm form = app.Form;
                // Home goes to list index 0 and Work to index 1, which is what the SelectedIndex
                // values in the edit handler rely on.
                Add(form, "Home", -1, false);
                Add(form, "Work", 2, false);

                                Ui.AnswerMessageBoxes();
                string renamed = null, refused = null;
                Ui.When<EditBookmarks>(edit =>
                {
                    ListBox list = Ui.Get<ListBox>(edit, "list");
                    list.SelectedIndex = 0;
                    // Another bookmark's name is refused.
                    Ui.When<RenameBookmark>(rename =>
                    {
                        rename.Name = "Work";
                        rename.Close();
                    });
                    Ui.Click(edit, "myMenuMenuRename");
                    // Read inside the handler, before the second rename, so it captures the name
                    // left by the refused one.
                    refused = BookmarkManager.getManager().getBookmark(0).getName();
                    // A blank name is refused, then a new one taken.
                    Ui.When<RenameBookmark>(rename =>
                    {
                        // The first Close is refused for the blank name, which records box 1 and
                        // leaves the dialog open for the second Close with House.
                        rename.Name = " ";
                        rename.Close();
                        rename.Name = "House";
                        rename.Close();
                    });
                    Ui.Click(edit, "myMenuMenuRename");
                    renamed = BookmarkManager.getManager().getBookmark(0).getName();

                    list.SelectedIndex = 1;
                    // Index 5 is shortcut 4, by the same one-place offset as in Add; the stored
                    // value is checked after reloading.
                    Ui.Get<ComboBox>(edit, "shortcutComboBox").SelectedIndex = 5;
                    Ui.Get<CheckBox>(edit, "homeCheckBox").Checked = true;
                    // The handler is invoked directly so the home choice is applied to the Work
                    // entry selected above.
                    Ui.Call(edit, "makeDefaultChanged", null, System.EventArgs.Empty);
                    // Reselecting index 0 picks House for removal, leaving Work as the only go-to
                    // item.
                    list.SelectedIndex = 0;
                    Ui.Click(edit, "myMenuMenuRemove");
                    edit.Close();
                });
                Ui.Click(form, "mainMenu_MenuMyMapEdit");

                Assert.Contains("already exists", Ui.MessageBoxes[0]);
                Assert.Equal("Home", refused);
                Assert.Contains("You must enter a bookmark name.", Ui.MessageBoxes[1]);
                Assert.Equal("House", renamed);
                MenuItem goTo = Ui.Get<MenuItem>(form, "mainMenu_MenuBookmarks");
                Assert.Equal("Work", Assert.Single(goTo.MenuItems.Cast<MenuItem>()).Text);
            }

            // All of it was saved.
            BookmarkManager.getManager().load(7);
            Assert.Null(BookmarkManager.getManager().find("House"));
            Assert.Equal(4, ((MapBookmark)BookmarkManager.getManager().find("Work")).ShortcutKey);
            Assert.True(BookmarkManager.getManager().isHome("Work"));
        }
    }
}
