namespace AudienceNetwork
{
#if UNITY_EDITOR || UNITY_STANDALONE || UNITY_ANDROID
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
    delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
#endif
}
