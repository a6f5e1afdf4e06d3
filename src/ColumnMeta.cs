/*
 * Data holder for one column's description, with auto-implemented properties and no logic. Idx,
 * Name, JavaType, ColumnName and ColumnType are typed. The remaining properties are plain object,
 * so whatever value is assigned, null included, is kept without conversion.
 */
using Newtonsoft.Json.Linq;

namespace Common {
	public class ColumnMeta {

		public int Idx {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public string JavaType {
			get;
			set;
		}

		public string ColumnName {
			get;
			set;
		}

		public string ColumnType {
			get;
			set;
		}
		/// <summary>
		/// These object-typed members share their names with the columns of an ADO.NET schema
		/// table, such as AllowDBNull or IsKey.
		/// </summary>
		public object AutoIncrement {
			get;
			set;
		}
		public object Binary {
			get;
			set;
		}
		public object BaseColumnName {
			get;
			set;
		}
		public object BaseTableName {
			get;
			set;
		}
		public object CatalogName {
			get;
			set;
		}
		public object ColumnOrdinal {
			get;
			set;
		}
		public object ColumnSize {
			get;
			set;
		}
		public object DataType {
			get;
			set;
		}
		public object NonVersionedProviderType {
			get;
			set;
		}
		public object NumericPrecision {
			get;
			set;
		}
		public object NumericScale {
			get;
			set;
		}
		public object ProviderSpecificDataType {
			get;
			set;
		}
		public object SchemaName {
			get;
			set;
		}
		public object AllowDBNull {
			get;
			set;
		}
		public object IsAliased {
			get;
			set;
		}
		public object IsExpression {
			get;
			set;
		}
		public object IsKey {
			get;
			set;
		}
		public object IsLong {
			get;
			set;
		}
		public object IsReadOnly {
			get;
			set;
		}
		public object IsRowVersion {
			get;
			set;
		}
		public object IsUnique {
			get;
			set;
		}
	}
}
