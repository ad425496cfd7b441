/*
 * Base for data components checked through IVerifiable. ToInt32 maps an empty string to 0, and
 * SkipRow discards header lines before parsing.
 */
using UnityEngine;


namespace Fensanix
{
	public abstract class ABaseDataRepository : MonoBehaviour, IVerifiable
	{
		public int startRow = 0;

		public abstract void OnVerify();

		protected int ToInt32( string _str )
		{
			if( _str == "" ) {
				return 0;
			}
			return System.Convert.ToInt32( _str );
		}

		protected void SkipRow( System.IO.StringReader _reader )
		{
			int rows = startRow;
			// The do-while always reads at least one line, so startRow 0 skips one line, the same
			// as startRow 1, and startRow 3 skips three.
			do {
				string str = _reader.ReadLine();
				Util.CheckCondition( str != null );
				--rows;
			} while( rows > 0 );
		}
	}
}
