// Stand-in for the Unity engine: a bundle is "UnityFS" followed by the bytes of its one TextAsset.
using System.Linq;

namespace UnityEngine
{
	/* done at once in the stand-in */
	public class AsyncOperation
	{
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object[] allAssets { get; internal set; }
	}

	public class AssetBundle : Object
	{
		private static byte[] the_signature = System.Text.Encoding.ASCII.GetBytes("UnityFS");

		public Object mainAsset { get; private set; }

		public static AssetBundle LoadFromMemory(byte[] binary) {
			// Bytes without the signature give null in this stub and nothing is logged; Unity also
			// gives null for data it cannot load, but it logs an error.
			if (binary == null || binary.Length < the_signature.Length
				|| !binary.Take(the_signature.Length).SequenceEqual(the_signature)) {
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.mainAsset = new TextAsset { bytes = binary.Skip(the_signature.Length).ToArray() };
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) {
			return new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
		}

		public AssetBundleRequest LoadAllAssetsAsync() {
			return new AssetBundleRequest { allAssets = new Object[] { mainAsset } };
		}

		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects) {
				Destroy(mainAsset);
			}
			Destroy(this);
		}
	}
}
