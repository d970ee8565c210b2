using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace MisaFen
{
	public abstract class DataManager<P, T> : DataManagerCore<P, T>
		where P : DataManagerCore<P, T>
		where T : LoadableData
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		protected DataManager()
		{

		}

		/// <summary>
		/// Base Load function is called when the DataManager is to start loading.
		/// </summary>
		public override System.Collections.IEnumerator Load()
		{
			loadProgress = 0;
			// A new session loads again from an empty table, not on top of the last one.
			Database.Clear();
			DatabaseArray.Clear();
			//Load the local Json file
			List<object> fileData = null;
			// Only zipped blueprints are supported. Any other setting shows a restart prompt and
			// stops loading.
			if (Singleton<SessionManager>.Instance.UseZipBlueprints)
			{
				fileData =
					Singleton<SessionManager>.Instance.GetJsonAssetFromZip<List<object>>(FilePath);
			}
			else
			{
				if (LORNETIASingleton<WPAssetBundleDownloader>.HasInstance) {
					LORNETIASingleton<WPAssetBundleDownloader>.Instance.ShowMessage("DATA ERROR",
						"SessionManager.Instance.UseZipBlueprints is false. should be true",
						Singleton<SessionManager>.Instance.theSession.ReloadGame, "Restart");
				}
				Singleton<LoadingManager>.Instance.InterruptLoadingData();
			}
			
			if (fileData != null)
			{
				// The order matters. Rows are parsed and IsLoaded is set before PostLoad runs, so
				// PostLoad can read the table.
				ParseRows(fileData);
				doneLoadingAndParsingJsonData = true;
				IsLoaded = true;
				PostLoad();
				donePostLoad = true;
			}
			else
			{
				// Missing or unparsable data stops loading and offers a restart instead of going
				// on with an empty table.
				if (LORNETIASingleton<WPAssetBundleDownloader>.HasInstance) {
					LORNETIASingleton<WPAssetBundleDownloader>.Instance.ShowMessage("DATA ERROR",
					"Failed to Parse\n" + FilePath, 
					Singleton<SessionManager>.Instance.theSession.ReloadGame, "Restart");
				}
				Singleton<LoadingManager>.Instance.InterruptLoadingData();
			}
			yield break;
		}

		/// <summary>
		/// Assumes the LocalFilePath variable is set properly and loads the local Json file
		/// </summary>
		/// <returns></returns>
		public override IEnumerator LoadLocalJson()
		{
			IsLoaded = false;
			doneLoadingAndParsingJsonData = false;
			donePostLoad = false;
			ex = null;

			// because we have more then one thread, make sure this exists
			if (threadLock == null)
			{
				threadLock = new System.Object();
			}
			string appliedFilePath = Singleton<SessionManager>.Instance.GetStreamingAssetsPath(base.FilePath);
			if (appliedFilePath.Contains("://"))
			{
				WWW www = new WWW(appliedFilePath);
				while (!www.isDone)
				{
					if (www.progress > 0)
					{
						// Download progress fills 0 to 0.5 of the bar. For example, a progress of
						// 0.6 gives 0.25 + 0.15 = 0.40.
						loadProgress = 0.25f + www.progress * 0.25f;
					}
					else
					{
						loadProgress = www.uploadProgress * 0.25f;
					}
					yield return null;
				}
				loadProgress = .50f;
				string jsonText = www.text;
				LoadAndParseJsonDataThread(appliedFilePath, jsonText);
			}
			else
			{
				loadProgress = .50f;
				LoadAndParseJsonDataThread(appliedFilePath);
			}

			Singleton<LoadingManager>.Instance.CurrentJsonProgressDotCount = string.Empty;
			// Polls each frame until the worker finishes. An exception ends the wait and is then
			// rethrown on the main thread.
			while (!doneLoadingAndParsingJsonData && !ExceptionThrown)
			{
				Singleton<LoadingManager>.Instance.CurrentJsonProgressDotCount += ".";
				yield return null;
			}
			CheckAndThrowExeptions();

			// Set before post load so that PostLoad code sees the table as loaded.
			IsLoaded = true;
			loadProgress = 0.75f;

			// run the post load
			PostLoadThread();

			while (!donePostLoad && !ExceptionThrown)
			{
				yield return null;
			}
			CheckAndThrowExeptions();

			loadProgress = 1f;
		}
	}
}
