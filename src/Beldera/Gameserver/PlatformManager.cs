/*
 * Abstract ScriptableObject that every platform backend implements: sign-in and sign-out,
 * authorisation checks, linking, achievement and score reporting and profile image lookup. The
 * PlayFab error, success and device-link hooks do nothing unless a subclass overrides them.
 * User.LoadProfileImage calls GetProfileImageUrl on every registered manager and uses only the
 * first URL it gets back.
 */
using System;
using System.Collections.Generic;
using Beldera.Gameserver.Model;
using JetBrains.Annotations;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine;

namespace Beldera.Gameserver
{
  public abstract class PlatformManager : ScriptableObject
  {
    /// <summary>
    /// Marked NotNull, so this array and the leaderboards one are expected to be set on the asset.
    /// </summary>
    [NotNull]
    [SerializeField] public IdTranslation[] achievements;
    [NotNull]
    [SerializeField] public IdTranslation[] leaderboards;

    public abstract Platform Platform { get; }

    public abstract bool IsSigned { get; }

    public abstract void Init();

    public abstract void SignIn(Action<string> successCallBack = null, Action<string> failCallBack = null);
    public abstract void ForceLinkAcount();

    public abstract void SignOut(Action       successCallBack = null, Action<string> failCallBack = null);
    public abstract bool CanBeAuthorised();
    public abstract bool IsUserAuthorised();

    public abstract void CheckIfUserIsAuthorised(Action ifAuthorised, Action ifUnathorised = null);

    public abstract void UpdateAchievement(string achievementKey, float progress);
    public abstract void UpdateAchievements(Dictionary<string, float> achievements);

    public abstract void AddScore(string leaderboardId, int value);

    /// <summary>
    /// May call onLoad asynchronously; User ignores every answer after the first.
    /// </summary>
    public abstract void GetProfileImageUrl(User user, Action<string> onLoad);

    protected virtual void HandlePlayFabError(PlayFabError error, Action<string> failCallback, Action<string> callRepairCallback)
    {
    }
    protected abstract void LoginOrLinkOperations();
    protected virtual void HandlePlayFabSuccessLink(PlayFabResultCommon result, Action<string> success)
    {
    }
    protected virtual void HandlePlayFabSuccessLogin(LoginResult result, Action<string> success)
    {
    }
    virtual protected void LinkDeviceId()
    {

    }
  }
}
