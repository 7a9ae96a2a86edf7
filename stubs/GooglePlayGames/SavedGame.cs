// Stand-in for Google Play Games' saved-game client: each save is a data file and a metadata file under Application.persistentDataPath/SavedGames; open, read and commit answer on the next frame.
using System;
using System.Globalization;
using System.IO;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		TimeoutError = -1,
		InternalError = -2,
		AuthenticationError = -3,
		BadInputError = -4
	}

	public enum SelectUIStatus
	{
		SavedGameSelected = 1,
		UserClosedUI = 2,
		InternalError = -1,
		TimeoutError = -2,
		AuthenticationError = -3,
		BadInputError = -4
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime,
		UseOriginal,
		UseUnmerged
	}

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
	}

	public struct SavedGameMetadataUpdate
	{
		internal TimeSpan? playedTime;
		internal string description;

		public class Builder
		{
			SavedGameMetadataUpdate update;

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				update.playedTime = newPlayedTime;
				return this;
			}

			public Builder WithUpdatedDescription(string description)
			{
				update.description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return update;
			}
		}
	}

	internal sealed class LocalSavedGame : ISavedGameMetadata
	{
		internal string filename;
		internal string description;
		public bool IsOpen { get; internal set; }
		public TimeSpan TotalTimePlayed { get; internal set; }
	}

	internal sealed class LocalSavedGameClient : ISavedGameClient
	{
		internal bool enabled;
		internal PlayGamesLocalUser user;

		static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "SavedGames"); }
		}

		SavedGameRequestStatus Check(LocalSavedGame game, bool mustBeOpen)
		{
			if (!enabled || !user.authenticated)
			{
				return SavedGameRequestStatus.AuthenticationError;
			}
			if (game == null || (mustBeOpen && !game.IsOpen))
			{
				return SavedGameRequestStatus.BadInputError;
			}
			return SavedGameRequestStatus.Success;
		}

		/// <summary>
		/// The data source and conflict strategy are ignored: with one local copy per name no
		/// conflict can arise, unlike the cloud-backed real client.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SdkDispatch.Later(() =>
			{
				if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				{
					callback(SavedGameRequestStatus.BadInputError, null);
					return;
				}
				LocalSavedGame game = new LocalSavedGame { filename = filename, description = string.Empty };
				SavedGameRequestStatus status = Check(game, false);
				if (status == SavedGameRequestStatus.Success)
				{
					string meta = Path.Combine(Folder, filename + ".meta");
					if (File.Exists(meta))
					{
						string[] lines = File.ReadAllLines(meta);
						game.TotalTimePlayed = TimeSpan.FromSeconds(double.Parse(lines[0], CultureInfo.InvariantCulture));
						game.description = lines.Length > 1 ? lines[1] : string.Empty;
					}
					game.IsOpen = true;
				}
				callback(status, status == SavedGameRequestStatus.Success ? game : null);
			});
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			SdkDispatch.Later(() =>
			{
				LocalSavedGame game = metadata as LocalSavedGame;
				SavedGameRequestStatus status = Check(game, true);
				if (status != SavedGameRequestStatus.Success)
				{
					completedCallback(status, null);
					return;
				}
				string data = Path.Combine(Folder, game.filename + ".bin");
				completedCallback(status, File.Exists(data) ? File.ReadAllBytes(data) : new byte[0]);
			});
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SdkDispatch.Later(() =>
			{
				LocalSavedGame game = metadata as LocalSavedGame;
				SavedGameRequestStatus status = Check(game, true);
				if (status != SavedGameRequestStatus.Success || updatedBinaryData == null)
				{
					callback(status == SavedGameRequestStatus.Success ? SavedGameRequestStatus.BadInputError : status, null);
					return;
				}
				LocalSavedGame saved = new LocalSavedGame
				{
					filename = game.filename,
					TotalTimePlayed = updateForMetadata.playedTime ?? game.TotalTimePlayed,
					description = updateForMetadata.description ?? game.description
				};
				Directory.CreateDirectory(Folder);
				File.WriteAllBytes(Path.Combine(Folder, game.filename + ".bin"), updatedBinaryData);
				File.WriteAllLines(Path.Combine(Folder, game.filename + ".meta"), new[] { saved.TotalTimePlayed.TotalSeconds.ToString("R", CultureInfo.InvariantCulture), saved.description.Replace('\n', ' ') });
				game.IsOpen = false;
				Debug.Log("Play Games: saved game " + game.filename + " committed (" + updatedBinaryData.Length + " bytes)");
				callback(status, saved);
			});
		}

		public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
		{
			// No picker is shown: a signed-in player always gets UserClosedUI with no metadata,
			// where the real call opens the native saved-game screen.
			SdkDispatch.Later(() => callback(user.authenticated ? SelectUIStatus.UserClosedUI : SelectUIStatus.AuthenticationError, null));
		}
	}
}
