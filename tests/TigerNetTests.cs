/*
 * Hashes "abc" through Digest's ref output and compares it with a fixed 48-character hex string.
 */
using TigerNet;
using Xunit;

namespace Suite.Tests
{
	public class TigerNetTests
	{
		[Fact]
		public void DigestsToThePublishedTigerVector()
		{
			string hash = "";
			new Digest().DigestString(ref hash, "abc");
			Assert.Equal("2AAB1484E8C158F2BFB8C5FF41B57A525129131C957B5F93", hash);
		}
	}
}
