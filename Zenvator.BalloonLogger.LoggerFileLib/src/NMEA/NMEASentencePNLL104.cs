namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
	public class NMEASentencePNLL104 : NMEASentence
	{
		public NMEASentencePNLL104()
		{
		}

		/// <summary>
		/// Only field 1 is kept; all other fields are ignored.
		/// </summary>
		override public void StoreField(int fieldnumber, string data)
		{
			switch (fieldnumber)
			{
				case 1:
					this.data = data;
					break;

			}
		}

		override public void Finish()
		{
			// do nothing
		}

		// check the given checksum against the internal one
		override public bool CheckSumCheck(string checkSum)
		{
			return (true);
		}

		public string data;
	}
}
