namespace AudienceNetwork
{
#if UNITY_EDITOR || UNITY_STANDALONE || UNITY_ANDROID
    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);

    delegate void FBAdViewBridgeExternalCallback(int uniqueId);
    delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
#endif
}
