/*
 * On start, schedules a callback through InvokeFrameFF that fills the device server pattern with
 * the build's bundle platform to set the asset bundle manager's base address, and then initializes
 * the manager as a distribution server using the local-manifest flag.
 */
using UnityEngine;
using BrivaRo.LorraNor;

public class AssetBundleController : MonoBehaviour
{
	public bool m_LocalManifest = false;
	
	[Header("Editor Bundles")]
	public int m_EditorBundleVersion = 2;
	public string m_EditorOTAServerURL = "https://s3-us-west-2.amazonaws.com/brivarobuilds/CurvedWorld/";
	public string m_EditorOTAUploadURL = "https://console.aws.amazon.com/s3/home?region=us-west-2#&bucket=brivarobuilds&prefix=CurvedWorld/";
	
	[Header("OTA (Non Distribution) Device Bundles")]
	public string m_DeviceOTAServerURL = "https://s3-us-west-2.amazonaws.com/brivarobuilds/CurvedWorld/{0}/one/";
	
	public void Start()
	{
		this.InvokeFrameFF("NewAssetManagerCallback", 1);
	}
	
	private void NewAssetManagerCallback()
	{
		// The {0} placeholder in m_DeviceOTAServerURL takes the bundlePlatform value from
		// BuildConfig, and this base address is assigned before Initialize is called.
		AssetBundleManager.Instance.OTAServerBaseUrl = string.Format(m_DeviceOTAServerURL, BuildConfig.GetData("bundlePlatform"));
		AssetBundleManager.Instance.Initialize(AssetBundleManager.ServerType.Distribution, m_LocalManifest);
	}
}
