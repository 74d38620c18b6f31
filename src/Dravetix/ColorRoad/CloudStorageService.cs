/*
 * Keeps the local save in step with a server copy. After login it downloads the server package;
 * then each timer tick, or a Sync call, snapshots the local database and either uploads the whole
 * package or sends a per-part JSON diff against the last package the server accepted. Three
 * packages are tracked: serverPackage is the acknowledged base, localPackage is the newest
 * snapshot and sentPackage is the one awaiting a reply. A success reply promotes sentPackage to
 * the base and switches to Diff mode. Initialize must run before Sync or Update do anything, and
 * Shutdown on logout or destroy stops the worker and clears the packages.
 */
using Lidgren.Network;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

using Dravetix.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Dravetix.ColorRoad
{
    public class CloudStorageService : MonoBehaviour
    {
        public enum SyncMode
        {
            Full, Diff
        }

        /// <summary>
        /// Copied into timer.Duration only in Awake, so changing it later does not alter the tick
        /// period.
        /// </summary>
        public float syncPeriod = 60f;
        /// <summary>
        /// Upload failures tolerated before timed sync turns off; with 2, the third failure in a
        /// row disables it.
        /// </summary>
        public int uploadRetry = 2;
        
        /// <summary>
        /// Base the diffs are computed from; it is null until a downloaded package or a success
        /// reply sets it, which Full mode tolerates but Diff mode cannot, since CreatePatch reads
        /// it.
        /// </summary>
        CloudDocumentPackage serverPackage;
        CloudDocumentPackage localPackage;
        // The last package sent; a successful reply makes it the base.
        CloudDocumentPackage sentPackage;
        
        JsonDiffPatchDotNet.JsonDiffPatch jdp;
        /// <summary>
        /// Diff is entered only once serverPackage has been set, either by Initialize with a
        /// downloaded package or by a success reply.
        /// </summary>
        SyncMode syncMode;
        bool initialized;
        bool enableSync;

        /// <summary>
        /// Setting this true resumes timed sync after upload retries ran out; Sync() itself checks
        /// only initialized, not this flag.
        /// </summary>
        public bool EnableSync
        {
            get => enableSync;
            set => enableSync = value;
        }
        
        /// <summary>
        /// Consecutive failed uploads; a successful upload resets it to zero.
        /// </summary>
        int uploadCounter;
        WorkerThread worker;
        Timer timer;
        
        public bool enableDebug = true;
        Stopwatch sw;
        
        static CloudStorageService instance;
        public static CloudStorageService Instance 
        {
            get
            {
                // Unity's bool test also treats a destroyed component as missing, so a stale
                // reference triggers a fresh scene search.
                if (!instance)
                {
	                instance =UnityEngine.Object.FindObjectOfType (typeof (CloudStorageService)) as CloudStorageService;
                    if (!instance)
                    {
                        Debug.Log ("Can not find CloudStorageService instance");
                    }
                }
                return instance;
            }
        }

        void Awake ()
        {
            instance = this;
			timer.Duration = syncPeriod;
			jdp = new JsonDiffPatchDotNet.JsonDiffPatch();
            sw = new System.Diagnostics.Stopwatch();

            // Login and reply events are hooked here, before any Initialize, because the download
            // reply is what calls Initialize.
            SessionController session = ConnectionController.Instance.SessionController;
            session.LoggedIn += OnLoggedIn;
            session.LoggedOut += OnLoggedOut;
            ClientNetworkService cns = ClientNetworkService.Instance;
            cns.ReplyDownloadCloudDocumentEvent += OnReplyDownloadCloudDocument;
            cns.ReplyUploadCloudDocumentEvent += OnReplyUploadCloudDocument;
            cns.ReplySyncCloudDocumentEvent += OnReplySyncCloudDocument;
        }    

        void OnDisable ()
        {
             // Clearing the cached reference makes Instance search the scene again on the next
             // access.
             instance = null;   
        }

        void OnDestroy ()
        {
            ClientNetworkService cns = ClientNetworkService.Instance;
            cns.ReplyDownloadCloudDocumentEvent -= OnReplyDownloadCloudDocument;
            cns.ReplyUploadCloudDocumentEvent -= OnReplyUploadCloudDocument;
            cns.ReplySyncCloudDocumentEvent -= OnReplySyncCloudDocument;
            // Shuts down the worker and drops the packages if a sync session is still running.
            OnLoggedOut ();
        }

        /// <summary>
        /// Syncs every syncPeriod seconds while sync is enabled.
        /// </summary>
        void Update ()
        {
            if (!initialized || !enableSync)
                return;

            timer.Update ();
            if (timer.IsEnd)
            {
                timer.Reset ();
                Sync ();
            }
        }

        public void Initialize (CloudDocumentPackage serverPackage, SyncMode mode)
        {
            this.initialized = true;
			this.serverPackage = serverPackage;
            this.syncMode = mode;
            enableSync = true;
            // The worker is given DoSyncToServer as its job; Shutdown stops it.
            this.worker = new WorkerThread (DoSyncToServer);
            worker.Start ();
        }

        public void Shutdown ()
        {
            initialized = false;
            enableSync = false;
            serverPackage = null;
            localPackage = null;
            worker.Stop ();
        }

        public void Sync ()
        {
            if (!this.initialized)
            {
                Debug.LogError ("CloudStorageService is not initialized.");
                return;
            }      
			// Only asks the worker to run DoSyncToServer; the outcome arrives later through the
			// reply handlers.
			worker.DoWork();
        }

        #region Messages

        /// <summary>
        /// Once the session is in, the server's package is fetched; syncing starts from it.
        /// </summary>
        void OnLoggedIn ()
        {
            ClientNetworkService.Instance.ServerService.DownloadCloudDocument ();
        }

        void OnLoggedOut ()
        {
            if (initialized)
                Shutdown ();
        }

        /// <summary>
        /// Without a package on the server the first sync uploads the whole save; with one it sends
        /// the diff against it.
        /// </summary>
        void OnReplyDownloadCloudDocument (CloudStorageResult result, CloudDocumentPackage package)
        {
            if (result != CloudStorageResult.Success || package == null)
            {
                // A failed download or a missing package is treated as an empty server: the base
                // is null, so the first round must be a Full upload.
                Initialize (null, SyncMode.Full);
                return;
            }

            Initialize (package, SyncMode.Diff);
        }

        void OnReplySyncCloudDocument (CloudStorageResult result)
        {
            if (result != CloudStorageResult.Success)
            {
                Debug.LogErrorFormat ("OnReplySyncCloudDocument, result={0}", result);
                // Falling back to Full makes the next round upload the whole snapshot instead of
                // another patch against a base that may no longer match the server.
                syncMode = SyncMode.Full;
                return;
            }
            
            // The package that was sent, with its patched and hashed documents, becomes the base
            // for the next diff.
            serverPackage = sentPackage;                
            syncMode = SyncMode.Diff;
        }

        void OnReplyUploadCloudDocument (CloudStorageResult result)
        {
            if (result != CloudStorageResult.Success)
            {
                Debug.LogErrorFormat ("OnReplyUploadCloudDocument, result={0}", result);
                // The count starts at 0; once it reaches uploadRetry sync stops, otherwise the
                // next tick retries, still in Full mode.
                if (uploadCounter >= uploadRetry)
                {
                    enableSync = false;
                    return;
                }
               
                uploadCounter++;
                return;
            }
            
            uploadCounter = 0;
            syncMode = SyncMode.Diff;
            serverPackage = sentPackage;
        }


        #endregion

		//Do sync to server, DoSyncToServer is in seperated thread, to in case of wasting
		//main thread efficient.
        void DoSyncToServer ()
        {
	        if (enableDebug)
	        {
		        sw.Reset ();
		        sw.Start ();
	        }

			// This new snapshot becomes the base only once sent and answered with success.
			localPackage = DatabaseService.Instance.CreateDocumentPackage ();
			// Stays true in Full mode; only the Diff path can find nothing to send.
			bool isChanged = true;

			if (syncMode == SyncMode.Full)
			{
				// Recorded before sending so the reply handlers promote exactly this package.
				sentPackage = localPackage;
				ClientNetworkService.Instance.ServerService.UploadCloudDocument (localPackage);
			}
			else
			{
				CloudPatchPackage package = CreatePatch ();
				// When no part changed, nothing is sent and no reply comes, so serverPackage and
				// sentPackage stay as they were.
				if (CheckChanged (package))
				{
					sentPackage = localPackage;
					ClientNetworkService.Instance.ServerService.SyncCloudDocument (package);
				}
				else
				{
					isChanged = false;
				}
			}

	        if (enableDebug)
	        {
		        sw.Stop ();
		        Debug.LogFormat ("SyncToServer, elapsed={0}ms, mode={1}, changed={2}", sw.Elapsed.TotalMilliseconds, syncMode, isChanged);
	        }
        }

        bool CheckChanged (CloudPatchPackage package)
        {
	        // The |= operator runs all four checks instead of stopping at the first hit; any
	        // single true marks the package as changed.
	        bool changed = false;
	        changed |= CheckChanged (package.player);
	        changed |= CheckChanged (package.inventory);
	        changed |= CheckChanged (package.state);
	        changed |= CheckChanged (package.version);

	        return changed;
        }

        bool CheckChanged (CloudPatch patch)
        {
	        // A part counts as changed if its version number moved even with identical data, or if
	        // a diff exists.
	        if (patch.sourceDocVersion != patch.targetDocVersion)
		        return true;
	        if (patch.diff != null)
		        return true;
	        return false;
        }

        CloudPatchPackage CreatePatch ()
        {
			CloudPatchPackage package = new CloudPatchPackage ();
          
			// Each call fills one part of the patch package, which must already hold that part,
			// and also rewrites the local document's data and hash.
			CalculatePatch (serverPackage.player, localPackage.player, package.player);
			CalculatePatch (serverPackage.inventory, localPackage.inventory, package.inventory);
			CalculatePatch (serverPackage.state, localPackage.state, package.state);
			CalculatePatch (serverPackage.version, localPackage.version, package.version);

			return package;
        }

        public static string FormatString (string str)
		{
			// Normalizes Windows line endings, e.g. "a\r\nb" becomes "a\nb", so the hash does not
			// depend on them.
			return str.Replace ("\r\n", "\n");
		}
        void CalculatePatch (CloudDocument source, CloudDocument target, CloudPatch patch)
        {
			patch.sourceDocVersion = source.docVersion;
			patch.targetDocVersion = target.docVersion;

			// A null diff means the two data texts hold the same JSON; the patch then carries only
			// the version numbers.
			string diff = jdp.Diff (source.data, target.data);

			if (diff != null)
			{
				// The local text is replaced by the base patched with the diff, with line endings
				// normalized, so the data kept as the next base and the MD5 sent in the patch come
				// from the same string.
				string patchStr = jdp.Patch (source.data, diff); 
				patchStr = FormatString (patchStr);
				string hash = HashUtility.GetMD5Hash (patchStr);

				target.data = patchStr;
				target.hash = hash;

				patch.diff = diff;
				patch.hash = hash;
			}
        }
        
    }
}
