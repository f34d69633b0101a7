#region Using Directives

using System;

#endregion

namespace DataExchange.Types
{
    /// <summary>
    ///		Version specific datatypes
    /// </summary>
    public class VersionSpecificDataTypes
    {
        /// <summary>
        ///		MSSQL Script DataType 
        /// </summary>
        public const string strMSSQLScriptDataType = "MSSQLScriptDataType";

        #region Constructors

        /// <summary>
		///		Constructor
		/// </summary>
		public VersionSpecificDataTypes() : base()
		{
		
		}

        #endregion
    }
}
