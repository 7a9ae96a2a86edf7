/*
 * Base of the services that fetch the ad settings. It is a FetchService whose remote file has the
 * same name as its local cache file, so a subclass gives only its key, Resources fallback, cache
 * file and parser, and inherits the cached read on Awake and the versioned download.
 */
public abstract class FetchAdsService : FetchService
{
	protected override string RemoteFile()
	{
		return LocalCacheFile();
	}
}
