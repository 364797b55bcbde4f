namespace TigerNet
{
	public class Digest
	{
		/// <summary>
		/// Sets nothing up, so every new instance holds no state.
		/// </summary>
		public Digest()
		{
		}

		/// <summary>
		/// Sets output to the Tiger hash of input's UTF-8 bytes, as 48 upper-case hex characters.
		/// </summary>
		public void DigestString(ref string output, string input)
		{
			Org.BouncyCastle.Crypto.Digests.TigerDigest tiger = new Org.BouncyCastle.Crypto.Digests.TigerDigest();
			byte[] data = System.Text.Encoding.UTF8.GetBytes(input);
			byte[] hash = new byte[tiger.GetDigestSize()];
			tiger.BlockUpdate(data, 0, data.Length);
			tiger.DoFinal(hash, 0);
			output = System.BitConverter.ToString(hash).Replace("-", "");
		}
	}
}
