/*
 * Builds a fixed-size window with controls at absolute positions and wires them to the three
 * injected services. The text box and Search button pass the typed text to the browser service,
 * and the link opens the site's home page. The two check boxes mirror Explorer values read once
 * from the registry and write a new value on each toggle. Update checks run from the button and
 * once when the window first appears.
 */
using System.Drawing;
using System.Windows.Forms;
using Org.Velvador.FileExtensions.ExtensionsInfo.Resources;

namespace Org.Velvador.FileExtensions.ExtensionsInfo
{
    /// <summary>
    /// Main window - extension search, link to http://www.file-extensions.org and Explorer settings.
    /// </summary>
    class MainForm : Form
    {
        /// <summary>
        /// Creates the window and shows the registry's current Explorer settings.
        /// </summary>
        /// <param name="browserSupport">Web search</param>
        /// <param name="registryWorker">Explorer settings in registry</param>
        /// <param name="appUpdater">Update check, run once when the window opens</param>
        public MainForm(IBrowserSupport browserSupport, IRegistryWorker registryWorker, IAppUpdater appUpdater)
        {
            Text = Resource.FileExtension_Title;
            // Every control sits at a fixed pixel position, so the fixed border and the missing
            // maximize box keep the layout from being stretched.
            ClientSize = new Size(320, 160);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;

            TextBox extensionTextBox = new TextBox();
            extensionTextBox.Location = new Point(12, 12);
            extensionTextBox.Width = 200;
            // The prompt starts in the box; BrowserSupportTests show that searching this exact
            // text sends an empty search string.
            extensionTextBox.Text = Resource.InputEnterText;

            Button searchButton = new Button();
            searchButton.Location = new Point(222, 10);
            searchButton.Text = "Search";
            // The lambda reads Text at click time, so it searches whatever has been typed by then.
            searchButton.Click += (sender, e) => browserSupport.OpenBrowserExtension(extensionTextBox.Text);
            // Enter pressed anywhere in the form clicks Search.
            AcceptButton = searchButton;

            LinkLabel webLinkLabel = new LinkLabel();
            webLinkLabel.Location = new Point(12, 44);
            webLinkLabel.AutoSize = true;
            webLinkLabel.Text = "www.file-extensions.org";
            webLinkLabel.LinkClicked += (sender, e) => browserSupport.OpenFileExtensionWeb();

            // The boxes are set before their handlers are added, so showing the state writes nothing.
            CheckBox fileExtCheckBox = new CheckBox();
            fileExtCheckBox.Location = new Point(12, 70);
            fileExtCheckBox.AutoSize = true;
            fileExtCheckBox.Text = Resource.ShowFileExtCommand;
            // HideFileExt 0 means extensions are shown; a missing value also reads as 0 (see
            // RegistryWorkerTests), so the box starts checked.
            fileExtCheckBox.Checked = registryWorker.GetFileExtensionVisibility() == 0;
            // Checked true writes HideFileExt 0; false writes 1.
            fileExtCheckBox.CheckedChanged += (sender, e) => registryWorker.SetFileExtensionVisibility(fileExtCheckBox.Checked);

            CheckBox hiddenFileCheckBox = new CheckBox();
            hiddenFileCheckBox.Location = new Point(12, 96);
            hiddenFileCheckBox.AutoSize = true;
            hiddenFileCheckBox.Text = Resource.ShowHiddenFileExtCommand;
            // Hidden 1 means hidden files are shown; 2, also read when the value is missing,
            // leaves the box unchecked.
            hiddenFileCheckBox.Checked = registryWorker.GetHiddenFileVisibility() == 1;
            // Checked true writes Hidden 1; false writes 2.
            hiddenFileCheckBox.CheckedChanged += (sender, e) => registryWorker.SetHiddenFilesVisibility(hiddenFileCheckBox.Checked);

            Button updateButton = new Button();
            updateButton.Location = new Point(12, 124);
            updateButton.AutoSize = true;
            updateButton.Text = "Check for updates";
            // The button passes true and the automatic check on opening passes false, so the two
            // callers stay distinguishable.
            updateButton.Click += (sender, e) => appUpdater.GetNewServerAppVersion(true);

            Controls.AddRange(new Control[] { extensionTextBox, searchButton, webLinkLabel, fileExtCheckBox, hiddenFileCheckBox, updateButton });

            // Shown fires once, after the window is first displayed, so this check runs only after
            // the controls are visible.
            Shown += (sender, e) => appUpdater.GetNewServerAppVersion(false);
        }
    }
}
