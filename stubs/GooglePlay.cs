// Stand-in for Google Play Games (GooglePlayGames, saved games) and the engine's Social sign-in: sign-in succeeds on request; saved games are files in DATA/cloud/.
using System;
using System.IO;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace UnityEngine
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>The platform's signed-in user: not signed in until Authenticate, which succeeds at once.</summary>
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string id => authenticated ? "local-" + Environment.UserName : "";
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social: signed in as " + id);
                callback?.Invoke(true);
            }
        }

        static LocalUser user;
        static GameObject scene; // hidden marker: a new scene starts signed out

        public static ILocalUser localUser
        {
            get
            {
                if (scene == null || user == null)
                {
                    user = new LocalUser();
                    scene = new GameObject("[Social]") { hideFlags = HideFlags.HideAndDontSave };
                    Object.DontDestroyOnLoad(scene);
                }
                return user;
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public ISavedGameClient SavedGame { get; } = new SavedGameFiles();
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }
        public TimeSpan? UpdatedPlayedTime { get; private set; }

        public struct Builder
        {
            string description;
            TimeSpan? playedTime;
            public Builder WithUpdatedDescription(string description) { this.description = description; return this; }
            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { playedTime = newPlayedTime; return this; }
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate { UpdatedDescription = description, UpdatedPlayedTime = playedTime };
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    /// <summary>
    /// Saved games as files DATA/cloud/&lt;name&gt; (the metadata update is not kept). Every call
    /// needs the signed-in user (else AuthenticationError) and answers at once; opening a missing
    /// game opens it empty, reading it gives no bytes and deleting it does nothing.
    /// </summary>
    sealed class SavedGameFiles : ISavedGameClient
    {
        sealed class Meta : ISavedGameMetadata { public string Filename { get; set; } }

        static string PathOf(ISavedGameMetadata m) => Path.Combine(Application.persistentDataPath, "cloud", m.Filename);

        static SavedGameRequestStatus Status(ISavedGameMetadata m)
            => !Social.localUser.authenticated ? SavedGameRequestStatus.AuthenticationError
                : m == null || string.IsNullOrEmpty(m.Filename) ? SavedGameRequestStatus.BadInputError
                : SavedGameRequestStatus.Success;

        public void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var m = new Meta { Filename = Path.GetFileName(filename ?? "") };
            var status = Status(m);
            // In this stub the callback runs before the method returns and ignores source and
            // resolutionStrategy; Play Games answers later, after a request to its servers.
            callback(status, status == SavedGameRequestStatus.Success ? m : null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var status = Status(metadata);
            if (status != SavedGameRequestStatus.Success) { completedCallback(status, null); return; }
            completedCallback(status, File.Exists(PathOf(metadata)) ? File.ReadAllBytes(PathOf(metadata)) : new byte[0]);
        }

        /// <summary>
        /// The metadata update is ignored in this stub, unlike Play Games, which stores the new
        /// description and played time with the saved game.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var status = updatedBinaryData == null ? SavedGameRequestStatus.BadInputError : Status(metadata);
            if (status != SavedGameRequestStatus.Success) { callback(status, null); return; }
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(metadata)));
            File.WriteAllBytes(PathOf(metadata), updatedBinaryData);
            Debug.Log("Cloud: saved " + metadata.Filename + " (" + updatedBinaryData.Length + " bytes)");
            callback(status, metadata);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            if (Status(metadata) != SavedGameRequestStatus.Success || !File.Exists(PathOf(metadata))) return;
            File.Delete(PathOf(metadata));
            Debug.Log("Cloud: deleted " + metadata.Filename);
        }
    }
}
