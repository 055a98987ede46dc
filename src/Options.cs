/*
 * Holds the player's volumes, last saved name and high scores, and persists them as XML in a
 * storage container. One static Instance is the live copy; loading and resetting to defaults
 * replace it with a new object, carrying over the device and container. Initialize starts the
 * chain: the device selector calls EndShowStorageSelector, which calls LoadOptions, which opens
 * the container. EndOpenContainer then writes defaults, loads, or saves. Every failure shows a
 * message box offering Retry or Disable Saving; disabling switches Instance to defaults with
 * isSaving off.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;

namespace Cubicle
{
    public class Options
    {
        /// <summary>
        /// Sets the length of the HighScores array, both for defaults and when scores are reset.
        /// </summary>
        public const int scores_count = 20;

        private const string file_name = "Cubicle_Settings.xml";
        private const string container_name = "Cubicle_Saves";

        private static bool hasInitialized = false;
        public static Options Instance;

        StorageDevice device;
        StorageContainer container; 
        
        public float MusicVolume { get; set; }
        public float SoundVolume { get; set; }
        public string LastNameSaved { get; set; }
        public HighScore[] HighScores { get; set; }

        /// <summary>
        /// Private fields are not written by XmlSerializer, so a freshly deserialized Instance
        /// starts with this true again. Once it is false, SaveOptions does nothing and LoadOptions
        /// only applies defaults.
        /// </summary>
        bool isSaving = true;

        public Options()
        {
            // hasInitialized ensures the DeviceChanged handler is attached only once even though
            // new Options objects are created repeatedly; the handler acts on Instance, so one is
            // enough for the whole run.
            if (!hasInitialized)
            {
                hasInitialized = true;
                StorageDevice.DeviceChanged += new EventHandler<EventArgs>(StorageDevice_DeviceChanged);
            }
        }

        public void StorageDevice_DeviceChanged(object sender, EventArgs e)
        {
            // A container on a disconnected device is unusable, so it is dropped here and reopened
            // later. Loading replaces Instance, so it is Instance's container that is dropped.
            if (Instance.container!=null && !Instance.container.StorageDevice.IsConnected)
            {
                Instance.container.Dispose();
                Instance.container = null;
            }
        }

        public void SaveOptions()
        {
            // Writing needs a chosen, connected device and an open container; without these the
            // branch below picks a device again.
            if (isSaving && device != null && device.IsConnected && container != null)
            {
                try
                {
                    // FileMode.Create truncates an existing file, so a shorter document leaves no
                    // stale XML behind.
                    using (Stream stream = container.OpenFile(file_name, FileMode.Create, FileAccess.Write))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Options));
                        // Instance is serialized rather than this, so calling SaveOptions on a
                        // stale object still writes the live settings.
                        serializer.Serialize(stream, Instance);
                    }
                }
                catch (Exception)
                {
                    while (Guide.IsVisible) ;
                    Guide.BeginShowMessageBox("Error Saving Options", "An error has occured trying to save, if you disconnected a storage device please reconnect it and retry",
                        new string[] { "Retry", "Disable Saving"}, 0, MessageBoxIcon.Error, OnErrorSaving, null);
                }
            }
            else if(isSaving)
            {
                // What is being saved stays in Instance: a device is chosen again, its container
                // reopened, and the values are written there.
                device = null;
                if (container != null)
                    container.Dispose();
                container = null;
                // The selector is only started while no Guide UI is open; otherwise the device
                // stays null and the next SaveOptions call tries again.
                if (!Guide.IsVisible)
                    StorageDevice.BeginShowSelector(EndShowStorageSelector, null);
            }
            
        }

        void OnErrorSaving(IAsyncResult result)
        {
            // A null result, from a dismissed box, is treated like choosing Retry.
            int? choice = Guide.EndShowMessageBox(result);
            if (!choice.HasValue || choice == 0)
            {
                SaveOptions();
            }
            else
            {
                LoadDefaultOptions();
                // LoadDefaultOptions replaces Instance, so the flag must be set on the new object
                // rather than on this.
                Instance.isSaving = false;
            }
        }

        /// <summary>
        /// HighScores being null marks settings that are not yet loaded. With a device but no
        /// container, the container is opened asynchronously and EndOpenContainer calls back here.
        /// With both present, the file is read. In any other case nothing happens.
        /// </summary>
        public void LoadOptions()
        {
            if (isSaving)
            {
                try
                {
                    if (device != null && container == null)
                    {
                        while (Guide.IsVisible) ;
                        device.BeginOpenContainer(container_name, EndOpenContainer, null);
                    }
                    else if (device != null && container != null && Instance.HighScores == null)
                    {
                        using (Stream stream = container.OpenFile(file_name, FileMode.Open))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(Options));
                            Options temp = Instance;
                            Instance = (Options)serializer.Deserialize(stream);
                            // Device and container are not part of the XML, so they are copied
                            // from the previous Instance; without this the next save would find
                            // them null.
                            Instance.device = temp.device;
                            Instance.container = temp.container;
                        }
                    }
                }
                catch (Exception)
                {
                    while (Guide.IsVisible) ;
                    Guide.BeginShowMessageBox("Error Loading Options", "An error has occured trying to load the options, if you disconnected a storage device please reconnect it and retry",
                        new string[] { "Retry", "Disable Saving"}, 0, MessageBoxIcon.Error, OnErrorLoading, null);
                }
            }
            else
            {
                LoadDefaultOptions();
            }
        }

        void EndOpenContainer(IAsyncResult result)
        {
            try
            {
                // The container is stored on this object, which is Instance when the call came
                // through EndShowStorageSelector.
                container = device.EndOpenContainer(result);
                
                // On first run, defaults are written to create the file; otherwise loading
                // continues with the container now open. Values already held (a save that had to
                // choose the device again) are written instead.
                if (!container.FileExists(file_name))
                {
                    using (Stream stream = container.CreateFile(file_name))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Options));

                        // Defaults fill an Instance that has nothing loaded, so the new file holds
                        // usable values.
                        if (Instance.HighScores == null)
                            LoadDefaultOptions();

                        serializer.Serialize(stream, Instance);
                    }
                }
                else if (Instance.HighScores == null)
                {
                    LoadOptions();
                }
                else
                {
                    SaveOptions();
                }
            }
            catch (Exception)
            {
                while (Guide.IsVisible) ;
                Guide.BeginShowMessageBox("Error Loading Options", "An error has occured trying to load the options, if you disconnected a storage device please reconnect it and retry",
                    new string[] { "Retry", "Disable Saving" }, 0, MessageBoxIcon.Error, OnErrorLoading, null);
            }
        }

        static void LoadDefaultOptions()
        {
            StorageDevice theDevice = Instance.device;
            StorageContainer theContainer = Instance.container;
            // A new Options does not attach the DeviceChanged handler again, because
            // hasInitialized is already true.
            Instance = new Options();
            Instance.device = theDevice;
            Instance.container = theContainer;

            Instance.MusicVolume = 0.7f;
            Instance.SoundVolume = 0.7f;
            Instance.LastNameSaved = "Player";
            // A fresh array of scores_count entries replaces any scores held before.
            Instance.HighScores = new HighScore[scores_count];
        }

        void OnErrorLoading(IAsyncResult result)
        {
            int? choice = Guide.EndShowMessageBox(result);
            if (!choice.HasValue || choice == 0)
            {
                while (Guide.IsVisible) ;
                // Retry starts the whole chain again: the container is disposed and a new, empty
                // Instance waits for the selector.
                Options.Initialize();
            }
            else
            {
                LoadDefaultOptions();
                Instance.isSaving = false;
            }
        }

        public static void Initialize()
        {
            // The previous container is disposed before Instance is replaced, because nothing else
            // would release it.
            if(Instance != null && Instance.container != null)
                Instance.container.Dispose();

            Instance = new Options();

            if (!Guide.IsVisible)
                StorageDevice.BeginShowSelector(EndShowStorageSelector, null);
        }

        static void EndShowStorageSelector(IAsyncResult result)
        {
            // A null device means the player closed the selector without choosing one, which leads
            // to the confirmation below.
            Instance.device = StorageDevice.EndShowSelector(result);

            if (Instance.device != null)
            {
                Instance.LoadOptions();
            }
            else
            {
                while (Guide.IsVisible) ;
                Guide.BeginShowMessageBox("Confirmation", "Are you sure you want to disable saving?", new string[] { "Yes", "No" }, 0,
                    MessageBoxIcon.Alert, EndShowSavingMessage, null);
            }
        }

        static void EndShowSavingMessage(IAsyncResult result)
        {
            // Button 0 is "Yes": saving is disabled and defaults are used. Any other answer
            // reopens the selector, keeping Instance's values.
            if (Guide.EndShowMessageBox(result) == 0)
            {
                LoadDefaultOptions();
                Instance.isSaving = false;
            }
            else
            {
                while (Guide.IsVisible) ;
                StorageDevice.BeginShowSelector(EndShowStorageSelector, null);
            }
        }
    }
}
