namespace MelreVia
{
	/// <summary>
	/// DB例外クラス
	/// </summary>
	public class DataBaseException : System.Exception
	{

		/// <summary>
		/// Log 正常コード
		/// </summary>
		public const int SUCCESS = 0;

		/// <summary>
		/// Log タグ登録情報なし
		/// </summary>
		public const int ERROR_DATABASE_NONE = -1000;

		/// <summary>
		/// Log 該当レコードデータなし
		/// </summary>
		public const int ERROR_DATABASE_RECORD_NONE = -10;

		/// <summary>
		/// エラーコード
		/// </summary>
		private int errorCode = 0;


		/// <summary>
		/// エラーコードを設定する
		/// </summary>
		/// <param name="errorCode">エラーコード</param>
		public DataBaseException(int errorCode)
		{
			this.errorCode = errorCode;
		}

		/// <summary>
		/// エラーコードを取得する
		/// </summary>
		/// <returns>エラーコード</returns>
		public int getErrorCode()
		{
			return errorCode;
		}
	}
}
