/*
 * Persists the player's save as separate JSON files and keeps in memory the copies the game edits.
 * Load must run first: it sets the folder, then either reads the metadata and all four documents
 * or builds a new player and writes every file. The Find methods hand out those loaded objects. A
 * caller changes one and passes it back to Update, which raises that document's count in the
 * metadata and rewrites both files. CreateDocumentPackage reads the same objects and counts from
 * memory. Shutdown drops them, so another Load is needed before further use.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Keeps the four save documents (player, inventory, state, version) as JSON files under
    /// persistentDataPath, with the version of each in the metadata file. Every Update raises the
    /// document's version and writes it.
    /// </summary>
    public class DatabaseService
    {
        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Replace makes reading a file swap in the JSON's lists and objects instead of adding to
        /// ones a constructor already made. Indented also shapes the text that CreateDocument
        /// hashes.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented
        };

        private class Nested
        {
            /// <summary>
            /// An explicit static constructor keeps the nested type from being marked
            /// beforefieldinit, so the instance is built on the first read of Instance.
            /// </summary>
            static Nested()
            {
            }

            internal static readonly DatabaseService instance = new DatabaseService();
        }

        public static DatabaseService Instance
        {
            get { return Nested.instance; }
        }

        private NewUserData data;
        private Metadata metadata;
        private string folder;

        /// <summary>
        /// Reads the save; on the first run it makes a new player and writes it. Returns whether an
        /// existing save was read.
        /// </summary>
        public bool Load()
        {
            folder = Path.Combine(Application.persistentDataPath, "Database");
            Directory.CreateDirectory(folder);

            // Only the metadata file decides which branch runs. If it exists but a document file
            // does not, File.ReadAllText throws FileNotFoundException.
            if (File.Exists(PathOf("metadata")))
            {
                metadata = Read<Metadata>("metadata");
                data = new NewUserData
                {
                    player = Read<Player>("player"),
                    inventory = Read<Inventory>("inventory"),
                    state = Read<State>("state"),
                    version = Read<Version>("version")
                };
                return true;
            }

            logger.Info("No save found, creating a new player");
            metadata = new Metadata();
            data = new NewUserData
            {
                player = new Player
                {
                    UserID = Guid.NewGuid().ToString("N"),
                    Level = 1,
                    CurrentAvatar = "Avatar1"
                },
                inventory = new Inventory(),
                state = new State(),
                version = new Version { saveVersion = Version.CurrentVersion }
            };
            // Each Update writes its document and the metadata, so a first run ends with the
            // player, inventory and state counts each raised once.
            Update(data.player);
            Update(data.inventory);
            Update(data.state);
            // No Update overload takes a Version, so its count is raised and both files are
            // written here by hand.
            metadata.versionDocVersion++;
            Write("version", data.version);
            Write("metadata", metadata);
            return false;
        }

        public Player FindPlayer()
        {
            // Returns the loaded object itself, not a copy; edits reach disk only through Update.
            return data.player;
        }

        public Inventory FindInventory()
        {
            return data.inventory;
        }

        public State FindState()
        {
            return data.state;
        }

        public void Update(Player player)
        {
            // The count is raised before the writes, so the metadata file stored next holds the
            // version of the text just written.
            metadata.playerDocVersion++;
            Write("player", player);
            Write("metadata", metadata);
        }

        public void Update(Inventory inventory)
        {
            metadata.inventoryDocVersion++;
            Write("inventory", inventory);
            Write("metadata", metadata);
        }

        public void Update(State state)
        {
            metadata.stateDocVersion++;
            Write("state", state);
            Write("metadata", metadata);
        }

        /// <summary>
        /// The four documents as cloud documents: each one's JSON text (with "\n" line ends), its
        /// version from the metadata and the MD5 of the text.
        /// </summary>
        public CloudDocumentPackage CreateDocumentPackage()
        {
            // Built from memory, so edits made to found objects but not yet passed to Update are
            // included under their old counts.
            return new CloudDocumentPackage
            {
                player = CreateDocument(data.player, metadata.playerDocVersion),
                inventory = CreateDocument(data.inventory, metadata.inventoryDocVersion),
                state = CreateDocument(data.state, metadata.stateDocVersion),
                version = CreateDocument(data.version, metadata.versionDocVersion)
            };
        }

        private static CloudDocument CreateDocument(object value, int docVersion)
        {
            string text = CloudStorageService.FormatString(JsonConvert.SerializeObject(value, settings));
            return new CloudDocument { docVersion = docVersion, data = text, hash = HashUtility.GetMD5Hash(text) };
        }

        public void Shutdown()
        {
            data = null;
            metadata = null;
        }

        private string PathOf(string document)
        {
            return Path.Combine(folder, document + ".json");
        }

        private T Read<T>(string document)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(PathOf(document)), settings);
        }

        private void Write(string document, object value)
        {
            File.WriteAllText(PathOf(document), JsonConvert.SerializeObject(value, settings));
        }
    }
}
