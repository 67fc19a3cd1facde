/*
 * Syncs the game's serialised persist data with PlayFab user data, using a version number that is
 * stored locally in PlayerPrefs as the last synced version. After each sign-in it loads once. A
 * save first reads the server's version and device keys, then either uploads, loads the server
 * copy or asks the player which copy to keep; which one depends on those values and on the active
 * scene. A load compares the server version with the last synced version and with PersistData's
 * serialised version. When enableSyncing is off, saves skip the check and loads take the server
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.Gameserver;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Beldera.Persist
{
	public class PlayFabConnector : Connector 
	{

		public const string dataKey = "persist";
		public const string versionKey = "serverVersion";
		public const string deviceKey = "device";
		public const string buildKey = "builVersion";
		/// <summary>
		/// Version last written to or read from the server by this device; 0 means nothing has been
		/// synced yet.
		/// </summary>
		int lastSyncedVersion;
		public const string localVersionKey = "lastSyncedVersion";
		private bool syncedAfterSignIn = false;
		/// <summary>
		/// Set by the conflict choice in the load path, so that the next save uploads without
		/// reading the server first.
		/// </summary>
		private bool internalVerificationDisable = false;
	    public bool enableSyncing = true;
		public string SceneNameForConflicts = "menu";


		private float lastTimeRequest = 0;
		public void Awake()
		{
			// Restores the synced version that SetSyncedVersion stored, so the comparisons work
			// across restarts.
			lastSyncedVersion = PlayerPrefs.GetInt(localVersionKey, 0);
			PridaVia.CLogger.LogFormat("#persist# synced version set to {0} on awake", lastSyncedVersion);

			// These are static events, so OnDestroy must unsubscribe to keep them from calling
			// into a destroyed component.
			GameserverManager.OnSignedIn += OnSignedIn;
			GameserverManager.OnSignedOut += OnSignedOut;
		}

		public void OnDestroy()
		{
			GameserverManager.OnSignedIn -= OnSignedIn;
			GameserverManager.OnSignedOut -= OnSignedOut;
		}

		private void OnSignedIn(Platform pl)
        {
            // Loads only once per sign-in; OnSignedOut clears the flag so the next sign-in loads
            // again.
            if (!syncedAfterSignIn)
            {
                PridaVia.CLogger.LogFormat("#persist# Try to sync persist data with playfab.");
                LoadSerialisedData((s, source, v) =>
                {
                    PersistData.Instance.Deserialise(s, source, v);
                });
                syncedAfterSignIn = true;
            }
        }

        private void OnSignedOut(Platform pl)
        {
            syncedAfterSignIn = false;
        }

		public override void SaveSerialisedData(string data, int version)
		{
			// The base-class entry point always requests the server-version check.
			SaveSerialisedData(data, version, true);
		}
		private static int _deviceId = -1;

		public static int DeviceId
		{
			get
			{
				if(_deviceId == -1)
				{
					// Hashes the device identifier into an int once and caches it; -1 marks that
					// it has not been computed yet.
					_deviceId = UnityEngine.Animator.StringToHash(SystemInfo.deviceUniqueIdentifier);
				}
				return _deviceId;
			}
		}
		public void SaveSerialisedData(string data, int version, bool verifyServerVersion)
		{
			if(enableSyncing == false)
			{
				verifyServerVersion = false;
			}
			PridaVia.CLogger.LogFormat("#persist# Save serialised data to playfab (verify version = {0})....", (verifyServerVersion && !internalVerificationDisable));
			
			// A version equal to the last synced one is already on the server, so this returns
			// before any connection check or request.
			if(version == lastSyncedVersion)
			{
				PridaVia.CLogger.LogFormat("#persist# No need to sync version {0} with playfab server.", version);
				return;
			}

			if(Connection.Instance.status == Status.Connected && PlayFabClientAPI.IsClientLoggedIn())
			{
				if(verifyServerVersion && !internalVerificationDisable)
				{
					// Only the version and device keys are fetched, which is enough to detect a
					// conflicting write before uploading the full data.
					var getRequest = new List<string>();
					getRequest.Add(versionKey);
					getRequest.Add(deviceKey);
					
					API.GetData(getRequest, result =>
					{
						if(result.Data.ContainsKey(versionKey))
						{
							int serverVersion = int.Parse(result.Data[versionKey].Value);
							// Uploads when nobody changed the server since this device last
							// synced, or when this device made the last server write. Example:
							// last synced 5 and server 5 means upload.
							if(serverVersion == lastSyncedVersion || ( result.Data.ContainsKey(deviceKey) && int.Parse(result.Data[deviceKey].Value) == DeviceId))
							{
								var doc = new Dictionary<string, string>();
								doc.Add(dataKey, data);
								doc.Add(versionKey, version.ToString());
								doc.Add(buildKey, UnityEngine.Application.version);
								doc.Add(deviceKey, DeviceId.ToString());
								API.SetData(doc, () =>
								{
									SetSyncedVersion(version);
								});
							}
							else if(SceneManager.GetActiveScene().name.Equals(SceneNameForConflicts ) == false)
							{

								// Outside the conflict scene nothing is asked. A server version
								// below the local synced one is overwritten; otherwise the server
								// copy is loaded with forceServerVersion set.
								if(int.Parse(result.Data[versionKey].Value) < lastSyncedVersion)
								{
									var doc = new Dictionary<string, string>();
									doc.Add(dataKey, data);
									doc.Add(versionKey, version.ToString());
									doc.Add(buildKey, UnityEngine.Application.version);
									doc.Add(deviceKey, DeviceId.ToString());
									API.SetData(doc, () =>
									{
										SetSyncedVersion(version);
									});
								}
								else
								{
									LoadSerialisedData((s, source, v) =>
									{
										PersistData.Instance.Deserialise(s, source, v);
									}, true);
								}
							}
							else
							{
								Debug.LogFormat("#persist# Resolve conflict (loaded: {0}, lastSynced: {1}, serialised: {2},) ....", serverVersion, lastSyncedVersion, PersistData.Instance.SerialisedVersion);
								
								// The player is asked only if a confirmation manager exists and is
								// not already showing a dialog; otherwise this save uploads
								// nothing.
								if(Confirmator.ConfirmationManager.instance != null && Confirmator.ConfirmationManager.instance.isActive == false)
								{
									Confirmator.ConfirmationManager.instance.Confirm("Progress not synchronised", "You have different progress saved from other device. What saves do you want to use?", "Restore server version", "Use current progress", () =>
									{
										// Uploads without verification, with the version raised by
										// one (7 goes up as 8), and that becomes the synced
										// version.
										SaveSerialisedData(data, version+1, false);
									}, () =>
									{
										LoadSerialisedData((s, source, v) =>
										{
											PersistData.Instance.Deserialise(s, source, v);
										}, true);
									});
								}
							}
						}
						else
						{
							
							// The server has no version yet, so there is nothing to conflict with
							// and the data is uploaded unverified.
							SaveSerialisedData(data, version, false);
						}
					});
				}
				else
				{
					
					// All four keys are written together, so a later check can compare both
					// version and device.
					var doc = new Dictionary<string, string>();
					doc.Add(dataKey, data);
					doc.Add(versionKey, version.ToString());
					doc.Add(buildKey, UnityEngine.Application.version);
					doc.Add(deviceKey, DeviceId.ToString());
					API.SetData(doc, () =>
					{
						SetSyncedVersion(version);
						// The skip set by the "Use current progress" choice in the loader lasts
						// for this single upload and is cleared after it succeeds.
						internalVerificationDisable = false;
					});
				}
			}
			else
			{
				// Offline saves are only logged and are not queued; the next save with a new
				// version will try again.
				PridaVia.CLogger.LogFormat("#persist# Can't sync with playfab. status = {0}, signedIn = {1}", Connection.Instance.status, PlayFabClientAPI.IsClientLoggedIn());
			}
		}
		private void SetSyncedVersion(int version)
		{
			// Saved to PlayerPrefs at once so that Awake can read it after a restart.
			PlayerPrefs.SetInt(localVersionKey, version);
			PlayerPrefs.Save();
			
			PridaVia.CLogger.LogFormat("#persist# version {0} synced with playfab server", version);
			lastSyncedVersion = version;
		}
		public override void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad)
		{
			LoadSerialisedData(processDataAfterLoad, false);
		}
		public void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad, bool forceServerVersion)
		{
			// Does nothing while PersistData reports the application is not playing.
			if(!PersistData.Instance.ApplicationIsPlaying)
				return;
			if(enableSyncing == false)
			{
				forceServerVersion = true;
			}

			if(PlayFabClientAPI.IsClientLoggedIn())
			{
				// The request time is logged at send and at reply, so overlapping loads can be
				// matched; it does not change the outcome.
				float requestTime = Time.realtimeSinceStartup;
				lastTimeRequest = requestTime;
				PridaVia.CLogger.LogFormat("#persist# ({0}) Loading serialised data from playfab.... ({1}) ", requestTime, GetInstanceID());
				var request = new List<string>();
				request.Add(dataKey);
				request.Add(versionKey);
				request.Add(deviceKey);

				API.GetData(request, (result) => 
				{
					PridaVia.CLogger.LogFormat("#persist# ({0}, last: {1}) serialised data from playfab received....({2}) ", requestTime, requestTime == lastTimeRequest, GetInstanceID());
					if(result.Data != null && result.Data.ContainsKey(dataKey) && result.Data.ContainsKey(versionKey))
					{
						int serverVersion = int.Parse(result.Data[versionKey].Value);
						int lastDevice = !result.Data.ContainsKey(deviceKey) ? -1 : int.Parse(result.Data[deviceKey].Value);
						// Downloads when the server differs and local data is unchanged since the
						// last sync, the load is forced, or nothing was ever synced. Example:
						// synced 4, serialised 4, server 6 means download.
						if(serverVersion != lastSyncedVersion && (lastSyncedVersion == PersistData.Instance.SerialisedVersion ||forceServerVersion || lastSyncedVersion == 0))
						{
							PridaVia.CLogger.LogFormat("#persist# version on server, download ....");
							processDataAfterLoad(result.Data[dataKey].Value, this.Source, serverVersion);
							SetSyncedVersion(serverVersion);
						}
						else if(serverVersion == lastSyncedVersion)
						{
							PridaVia.CLogger.LogFormat("#persist# No change on server ....");
						}
						else if(SceneManager.GetActiveScene().name.Equals(SceneNameForConflicts ) == false)
						{
							// Outside the conflict scene the server copy is taken only on a first
							// sync or when it is more than five versions ahead. Example: synced 10
							// takes server 16 but not server 15.
							if(lastSyncedVersion == 0 || lastSyncedVersion + 5 < serverVersion)
							{
								processDataAfterLoad(result.Data[dataKey].Value, this.Source, serverVersion);
								SetSyncedVersion(serverVersion);
							}
						}
						else if(serverVersion != lastSyncedVersion && lastSyncedVersion != PersistData.Instance.SerialisedVersion && lastDevice != DeviceId)
						{

							Debug.LogFormat("#persist# Resolve conflict (loaded: {0}, lastSynced: {1}, serialised: {2},) ....", serverVersion, lastSyncedVersion, PersistData.Instance.SerialisedVersion);
							if(Confirmator.ConfirmationManager.instance != null && Confirmator.ConfirmationManager.instance.isActive == false)
							{
								Confirmator.ConfirmationManager.instance.Confirm("Progress not synchronised", "You have different progress saved from other device. What saves do you want to use?", "Use current progress", "Restore server version", () =>
								{
									processDataAfterLoad(result.Data[dataKey].Value, this.Source, serverVersion);
									SetSyncedVersion(serverVersion);
								}, () =>
								{
									// Keeping local progress sets the skip flag before the forced
									// save, so the upload overwrites the server without another
									// check.
									internalVerificationDisable = true;
									PersistData.Instance.Save(true);
								});
							}
						}
						else
						{
							PridaVia.CLogger.LogFormat("#persist# Not implementet sate in playfab response version = {0},lastsynced version = {1}, serialisedVersion = {2}....", serverVersion, lastSyncedVersion, PersistData.Instance.SerialisedVersion);
						}
					}
					else
					{
						PridaVia.CLogger.LogFormat("#persist# No data on server, call force save ....");
						// Seeds the server with the local data when it has no data or no version
						// key.
						PersistData.Instance.Save(true);
					}
				});
			}
			else
			{
				PridaVia.CLogger.LogFormat("#persist# User offline, cant load from Playfab");
			}
		}
		/// <summary>
		/// Tags data this connector loads as coming from the server.
		/// </summary>
		public override Source Source { get { return Source.Server;}}
	}
}
