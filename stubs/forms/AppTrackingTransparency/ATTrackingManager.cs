// Stand-in for iOS's App Tracking Transparency (ATTrackingManager). Nobody can answer the tracking prompt on a
// headless host, so a request that finds the status undetermined ends as Denied.
using System;

namespace AppTrackingTransparency
{
    public enum ATTrackingManagerAuthorizationStatus { NotDetermined, Restricted, Denied, Authorized }

    public static class ATTrackingManager
    {
        public static ATTrackingManagerAuthorizationStatus TrackingAuthorizationStatus { get; private set; }

        public static void RequestTrackingAuthorization(Action<ATTrackingManagerAuthorizationStatus> completion)
        {
            if (TrackingAuthorizationStatus == ATTrackingManagerAuthorizationStatus.NotDetermined)
                TrackingAuthorizationStatus = ATTrackingManagerAuthorizationStatus.Denied;
            completion?.Invoke(TrackingAuthorizationStatus);
        }
    }
}
