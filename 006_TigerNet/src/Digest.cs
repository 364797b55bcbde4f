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
	}
}
