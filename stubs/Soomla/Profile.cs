// Stand-in written for this project: a small replacement for the Soomla profile library (the
// social sign-in service). It is not the Soomla library itself. There is no social network here:
// no social action ever happens, so none of these events is ever raised.

using System;

namespace Soomla.Profile
{
    public enum Provider
    {
        FACEBOOK,
        GOOGLE,
        TWITTER,
    }

    public enum SocialActionType
    {
        UPDATE_STATUS,
        UPDATE_STORY,
        UPLOAD_IMAGE,
        LIKE,
    }

    public static class ProfileEvents
    {
#pragma warning disable CS0067, CS0414
        public static event Action<Provider, SocialActionType, string> OnSocialActionStarted;
        public static event Action<Provider, SocialActionType, string> OnSocialActionFinished;
        public static event Action<Provider, SocialActionType, string> OnSocialActionCancelled;
        // (provider, action, message, payload)
        public static event Action<Provider, SocialActionType, string, string> OnSocialActionFailed;
#pragma warning restore CS0067, CS0414

        internal static void ClearSubscribers()
        {
            OnSocialActionStarted = null;
            OnSocialActionFinished = null;
            OnSocialActionCancelled = null;
            OnSocialActionFailed = null;
        }
    }
}
