/*
 * Describes one table column for SQL building: its name, its primary-key flag and its CLR type,
 * which defaults to SqlType.INT; the type setter throws on any type that SqlType.IsValid rejects.
 */
using System;
using ZalnoVel.Common.Misc;

namespace ZalnoVel.BizService.DataBase
{
	public class Column
	{
		public Column ()
		{
		}
		
		public string Name{ set; get;}

		private System.Type _columnType = SqlType.INT;
		
		public System.Type ColumnType 
		{   
			get{
				return _columnType;
			}
			set{
				if (!SqlType.IsValid(value))
				{
					throw new Exception("Sql 字段类型必须是" + typeof(SqlType).FullName + "的类型之一");
				}
				else
				{
					_columnType = value;
				}
			}
		}
		
		public bool IsPrimaryKey {get;set;}
	}
}
