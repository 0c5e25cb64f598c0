namespace AudienceNetwork
{
#if UNITY_EDITOR || UNITY_STANDALONE || UNITY_ANDROID
    public delegate void FBNativeAdHandlerValidationCallback(bool success);

    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);

    delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
    delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
#endif
}
