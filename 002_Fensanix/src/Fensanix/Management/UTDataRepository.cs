/*
 * Parses tab-separated text into tables of rows keyed by the integer in the first column. Each row
 * is a TableData that maps column names to int, float or string values. LoadTable appends each
 * table to the repository and returns its index, which the protected getters take together with a
 * row id. Subclasses see every raw cell through OnSetValue.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix
{
	public class UTDataRepository : MonoBehaviour
	{
		char seperator = '\t';

		public class TableData
		{
			Hashtable
				table		= new Hashtable();

			public Hashtable Table
			{
				get
				{
					return table;
				}
			}

			public T GetValue<T>( string _key )
			{
				return (T)table[_key];
			}

		};

		protected ArrayList
			repository	= new ArrayList();

		protected int GetNumDatas( int _tableIndex )
		{
			return (repository[_tableIndex] as Hashtable).Count;
		}

		protected Hashtable GetTable( int _index )
		{
			return repository[_index] as Hashtable;
		}

		protected TableData GetData( int _tableIndex, int _id )
		{
			return GetTable( _tableIndex )[_id] as TableData;
		}

		protected virtual void OnSetValue( string _key, string _value )
		{
		}

		string[] GetColumns( System.IO.StringReader _reader  )
		{
			// The first line holds the column names. Trailing empty names, such as those left by a
			// final tab, are dropped.
			string[] columns = _reader.ReadLine().Split(seperator);
			if( columns[columns.Length - 1] != "" ) {
				return columns;
			}

			ArrayList newColumns = new ArrayList(columns);
			for( int i = columns.Length - 1; i >= 0; --i ) {
				if( columns[i] != "" ) {
					break;
				}
				newColumns.RemoveAt(i);
			}
			return (string[])newColumns.ToArray( typeof(string) );
		}

		protected int LoadTable( string _path )
		{
			// _path is read as the table text itself; StringReader does not open a file.
			System.IO.StringReader reader = new System.IO.StringReader( _path );

			string[] columns = GetColumns(reader);

			Hashtable table = new Hashtable();
			repository.Add( table );
			string strLine = null;
			while(true) {
				strLine = reader.ReadLine();
				if( strLine == null ) {
					break;
				}

				string[] values = strLine.Split(seperator);
				// Rows whose first cell is empty, including blank lines, are skipped.
				if( values[0] == "" ) {
					continue;
				}

				OnSetValue( columns[0], values[0] );
				int tableIndex = System.Convert.ToInt32(values[0]);
				TableData datas = new TableData();
				// Hashtable.Add throws on a duplicate row id.
				table.Add( tableIndex, datas );
				datas.Table.Add( columns[0], tableIndex );
					
				for( int i = 1; i < columns.Length; ++i ) {
					// Every column needs a cell, so a row with fewer cells than columns throws
					// IndexOutOfRangeException.
					OnSetValue( columns[i], values[i] );

					int _int = 0;
					// Int is tried first, so "3" stays an int, "3.5" becomes a float, and "1,000"
					// fails as an int but becomes float 1000. GetValue<float> on an int cell
					// throws, because unboxing needs the exact type.
					if( int.TryParse( values[i], out _int ) ) {
						datas.Table.Add( columns[i], _int );
						continue;
					}
					float _float = 0f;
					if( float.TryParse( values[i], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _float ) ) {
						datas.Table.Add( columns[i], _float );
						continue;
					}

					datas.Table.Add( columns[i], values[i] );
				}
			}

			reader.Close();
			return repository.Count - 1;
		}
	}
}
