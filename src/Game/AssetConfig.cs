/*
 * Holds one entry of the asset bundle config: a path under Resources and the name of the bundle
 * that asset is mapped to.
 */
namespace Game
{

    public class AssetConfig
    {
        public string pathInResources;
        public string bundleName;
    }
}
