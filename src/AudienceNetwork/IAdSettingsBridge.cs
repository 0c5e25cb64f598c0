/*
 * Internal contract for two settings calls: add a test device ID and set a URL prefix.
 */
namespace AudienceNetwork
{
    internal interface IAdSettingsBridge
    {
		void addTestDevice (string deviceID);

		void setUrlPrefix (string urlPrefix);
	}
}
