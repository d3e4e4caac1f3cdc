/*
 * Maps entity classes from the BizModel assembly onto SQLite tables and runs create, read, update
 * and delete operations through DBEngine statements. InitDatabase must run first: it finds
 * TableBase subclasses tagged for this database id, records their ColumnAttribute properties as
 * columns, and creates any missing tables. Each operation builds its SQL from that Table metadata,
 * takes a statement from a cache keyed by SQL text, binds values by column type, and returns the
 * statement to the cache once its bindings are cleared. Batch operations wrap their loop in one
 * transaction, stop at the first failure, commit or roll back, then run a WAL checkpoint.
 */
using SqliteCLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ZalnoVel.Common.Attributes;
using ZalnoVel.Common.Misc;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.DataBase
{
	public class Database
	{
		/// <summary>
		/// Filled by ParseTables; the data methods look up their Table here by entity type, so a
		/// type not registered for this database id throws KeyNotFoundException.
		/// </summary>
		private IDictionary<System.Type,Table> _TypeToTable = new Dictionary<System.Type ,Table>();
		
		private DBEngine _dbEngine;
		
		internal DBEngine DbEngine
		{
			get
			{
				return _dbEngine;
			}
		}
		
		private string _dbFullPath;
		
		private string _dbId;
		
		/// <summary>
		/// Idle prepared statements keyed by exact SQL text; a statement is taken out while in use,
		/// so two callers never hold the same one at once.
		/// </summary>
		private IDictionary<string ,Statement> _PreparedStatements = new Dictionary<string ,Statement>();
		
		/// <summary>
		/// Disposes only the idle statements held in the cache.
		/// </summary>
		public void Dispose ()
		{
			foreach (Statement stmt in _PreparedStatements.Values)
			{
				stmt.Dispose();
			}

			_PreparedStatements.Clear();
		}

		public Database (string dbid,string dbpath)
		{
			_dbId =dbid;
			_dbFullPath=dbpath;
			_dbEngine = new DBEngine(dbpath); 
		}
		
		/// <summary>
		/// Order matters: tables must be parsed before InitTables can issue their CREATE
		/// statements.
		/// </summary>
		public void InitDatabase ()
		{
			Assembly dbmodelAssembly = Assembly.Load("BizModel");
			this.ParseTables(dbmodelAssembly);
			InitTables();
		}
		

		protected virtual void ParseTables(Assembly assembly)
		{
			Type[] clrTypes;
			try
			{
				clrTypes = assembly.GetExportedTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// Where the view models' UI types can't load (no WPF), the entities still can.
				clrTypes = e.Types.Where(t => t != null && t.IsPublic).ToArray();
			}
			
			foreach(var type in clrTypes)
			{
				//此DB管理的表都是TableBase子类
				if (type.IsSubclassOf(typeof(TableBase))
				    && this.IsDataBaseTable(type))
				{
					
					// Each matched type must carry a TableAttribute; the first one supplies the
					// name and alias, and an empty array fails on the index.
					TableAttribute[] tableAttrs = type.GetCustomAttributes(typeof(TableAttribute),false)
						as TableAttribute[];
					var table = new Table(type);
					
					table.Name = tableAttrs[0].Name;
					table.Alias = tableAttrs[0].Alias;
					
					_TypeToTable[type] = table;
					
					ParseColumns(table, type);
				}
			}
		}


		public void Sqlite3WalCheckpoint()
		{
			_dbEngine.CheckPoint();
		}

		/// <summary>
		/// Only properties carrying ColumnAttribute become columns. Their names are lower-cased,
		/// and the Column setter throws if a property's type is not one of SqlType's types.
		/// </summary>
		protected virtual void ParseColumns(Table table, Type type)
		{
			if (type == typeof(Object) || type == null)
			{
				return;
			}
			var properties = type.GetProperties();
			
			foreach(var propertie in properties)
			{
				var columnAttrs = propertie.GetCustomAttributes(typeof(ColumnAttribute),false)
					as ColumnAttribute[];
				foreach(var columnAttr in columnAttrs)
				{
					var column = new Column();
					column.Name = columnAttr.Name.ToLower();
					column.ColumnType = propertie.PropertyType;
					column.IsPrimaryKey = columnAttr.IsPrimaryKey;
					
					table[column] = propertie;
				}
			}
		}
		
		/// <summary>
		/// Looks for an exact, case-sensitive match between any DBAttribute Name and this
		/// database's id.
		/// </summary>
		private bool IsDataBaseTable(Type type)
		{
			
			var isDataBaseTable = false;
			var dBAttributes = type.GetCustomAttributes(typeof(DBAttribute), false);
			foreach(DBAttribute dbAttrib in dBAttributes)
			{
				if (dbAttrib.Name.Equals(_dbId))
				{
					isDataBaseTable = true;
					break;
				}
			}
			return isDataBaseTable;
		}
		
		/// <summary>
		/// Each table's DDL runs through Execute, which prepares a fresh statement instead of using
		/// the cache.
		/// </summary>
		private void InitTables()
		{
			foreach (var kvp in _TypeToTable)
			{
				string sql = BuilderCreateSQL(kvp.Value);
				
				this.Execute(sql);
			}
		}
		
		/// <summary>
		/// Example: table "book" with an INT primary-key column "id" and a TEXT column "title"
		/// gives "CREATE TABLE IF NOT EXISTS book(id INTEGER PRIMARY KEY,title TEXT)".
		/// </summary>
		protected string BuilderCreateSQL(Table table)
		{
			var sb = new StringBuilder();
			sb.Append("CREATE TABLE IF NOT EXISTS ");
			sb.Append(table.Name);
			sb.Append("(");

			foreach(var col in table.Columns)
			{
				sb.Append(col.Name);
				sb.Append(" ");
				sb.Append(this.ToSqlType(col.ColumnType));
				if (col.IsPrimaryKey)
				{
					sb.Append(" PRIMARY KEY");
				}
				sb.Append(",");
			}
			// Trims the trailing comma; this and the other list builders need at least one column
			// to emit, or setting the length to -1 throws.
			sb.Length = sb.Length - 1;
			sb.Append(")");
			
			return sb.ToString();
		}
		
		private string BuildColumnList(Table table)
		{
			var sb = new StringBuilder();
			foreach(var col in table.Columns)
			{
				sb.Append(col.Name);
				sb.Append(",");
			}
			sb.Length = sb.Length - 1;
			return sb.ToString();
		}
		
		/// <summary>
		/// Lists the non-key columns in the same order as the placeholders from InsertBindList, so
		/// the k-th value lines up with the k-th column; a table with only key columns throws at
		/// the trim.
		/// </summary>
		private string BuildColumnListNoId(Table table)
		{
			var sb = new StringBuilder();			
			foreach(var col in table.Columns)
			{
				if (!col.IsPrimaryKey)
				{
					sb.Append(col.Name);
					sb.Append(",");
				}
			}
			sb.Length = sb.Length - 1;
			return sb.ToString();
		}
		
		private string InsertBindList(Table table)
		{
			var sb = new StringBuilder();			
			foreach(var col in table.Columns)
			{
				if (!col.IsPrimaryKey)
				{
					sb.Append("?");
					sb.Append(",");
				}
			}
			sb.Length = sb.Length - 1;
			return sb.ToString();	
		}
		
		/// <summary>
		/// Example: non-key columns title and rpid give "title= ?,rpid= ?".
		/// </summary>
		private string UpdateBindList(Table table)
		{
			var sb = new StringBuilder();			
			foreach(var col in table.Columns)
			{
				if (!col.IsPrimaryKey)
				{
					sb.Append(col.Name);
					sb.Append("= ?");
					sb.Append(",");
				}
			}
			sb.Length = sb.Length - 1;
			return sb.ToString();	
		}

		/// <summary>
		/// Example: "INSERT OR IGNORE INTO book(title,rpid) VALUES (?,?)"; under SQLite's OR
		/// IGNORE, a row that breaks a constraint is skipped instead of raising an error.
		/// </summary>
		protected string BuilderInsertSQL(Table table)
		{
			var sb = new StringBuilder();
			sb.Append("INSERT OR IGNORE INTO ");
			sb.Append(table.Name);
			sb.Append("(");
			sb.Append(BuildColumnListNoId(table));
			sb.Append(")");
			sb.Append(" VALUES (");
			sb.Append(InsertBindList(table));
			sb.Append(")");
			
			return sb.ToString();
		}
		
		/// <summary>
		/// Selects every column in table.Columns order, which ParseToInstance depends on when it
		/// reads results by index.
		/// </summary>
		protected string BuilderSelectSQL(Table table)
		{
			var sb = new StringBuilder();
			sb.Append("SELECT ");
			sb.Append(BuildColumnList(table));
			sb.Append(" FROM ");
			sb.Append(table.Name);
			sb.Append(" WHERE ");
			sb.Append(table.PKColumn.Name);
			sb.Append(" = ?");
			
			return sb.ToString();
		}
		
		protected string BuilderUpdateSQL(Table table)
		{
			var sb = new StringBuilder();
			sb.Append("UPDATE ");
			sb.Append(table.Name);
			sb.Append(" SET ");
			sb.Append(UpdateBindList(table));
			sb.Append(" WHERE ");
			sb.Append(table.PKColumn.Name);
			sb.Append(" = ?");
			return sb.ToString();
		}

		protected string BuilderDeleteSQL(Table table)
		{
			var sb = new StringBuilder();
			sb.Append("DELETE FROM ");
			sb.Append(table.Name);
			sb.Append(" WHERE ");
			sb.Append(table.PKColumn.Name);
			sb.Append(" = ?");
			
			return sb.ToString();
		}

		
		/// <summary>
		/// INT and LONG both map to INTEGER and DATE_TIME is stored as TEXT; a type that matches
		/// none of the cases yields an empty type name in the DDL.
		/// </summary>
		protected string ToSqlType(System.Type clrType)
		{
			if (clrType.Equals(SqlType.INT))
			{
				return "INTEGER";
			}
			else if (clrType.Equals(SqlType.LONG))
			{
				return "INTEGER";
			}
			else if (clrType.Equals(SqlType.FLOAT))
			{
				return "REAL";
			}
			else if (clrType.Equals(SqlType.TEXT))
			{
				return "TEXT";
			}
			else if (clrType.Equals(SqlType.DATE_TIME))
			{
				return "TEXT";
			}
			else if (clrType.Equals(SqlType.BOOLEAN))
			{
				return "BOOLEAN";
			}		
			else
			{
				return "";
			}			
		}
		
		/// <summary>
		/// For one-off statements such as DDL: the statement is prepared, run and disposed at once,
		/// and the cache is never touched.
		/// </summary>
		public bool Execute(string sql)
		{
			var stmt = _dbEngine.PrepareStatement(sql);
			var ret = stmt.Execute();
			stmt.Dispose();//sqllite中can not rollback as no transaction is active
			return ret;
		}
		
		/// <summary>
		/// Binds parameter i+1 from table.Columns[i] for each i below the statement's parameter
		/// count. Values are converted by column type: bool becomes 0 or 1, DateTime goes through
		/// ToBBString, and a null or empty string becomes String.Empty. A statement with more
		/// parameters than the table has columns throws.
		/// </summary>
		private void BindInstance(Statement stmt,Table table,TableBase entity)
		{	
			int paramCount = stmt.BindParameterCount();
			if (paramCount > table.Columns.Count())
			{
				throw new Exception("bindparamcount error");
			}
			for (int i = 0 ; i < paramCount ; i ++)
			{
				int idx = i + 1;
				var col = table.Columns[i];
				var type = col.ColumnType;
				
				if (SqlType.BOOLEAN == type)
				{
					stmt.BindParamInt(idx, Convert.ToInt32((bool)(table[col].GetValue(entity,null))));
				}
				else if (SqlType.INT == type)
				{
					stmt.BindParamInt(idx,((int)(table[col].GetValue(entity,null))));
				}
				else if (SqlType.LONG == type)
				{
					stmt.BindParamInt64(idx,((long)(table[col].GetValue(entity,null))));
				}
				else if (SqlType.FLOAT == type)
				{
					stmt.BindParamDouble(idx,((double)table[col].GetValue(entity, null)));
				}
				else if (SqlType.TEXT == type)
				{
					var text = (table[col].GetValue(entity,null) as string);
					if (String.IsNullOrEmpty(text))
					{
						text = String.Empty;
					}
					stmt.BindParamText(idx,text);
				}
				else if (SqlType.DATE_TIME == type)
				{
					var dateTime= ((DateTime)table[col].GetValue(entity,null));
					stmt.BindParamText(idx,dateTime.ToBBString());
				}
			}
		}

		/// <summary>
		/// On a cache hit, the statement is removed from the cache while in use; on a miss, a new
		/// one is prepared and only joins the cache later, through ClearBindingsAndSave.
		/// </summary>
		private Statement GetPreparedStatement (string sql)
		{
			lock (_PreparedStatements)
			{
				if (_PreparedStatements.ContainsKey(sql))
				{
					var stmt = _PreparedStatements[sql];
					_PreparedStatements.Remove(sql);
					return stmt;
				}
				else
				{
					return _dbEngine.PrepareStatement(sql);
				}	
			}
		}
		
		/// <summary>
		/// Returns false when the bindings could not be cleared, and every caller then disposes the
		/// statement instead of caching it.
		/// </summary>
		private bool ClearBindingsAndSave (string sql, Statement stmt)
		{
			var retVal = false;
			lock (_PreparedStatements)
			{
				retVal = stmt.ClearBindings();
				if (retVal)
				{
					_PreparedStatements[sql] = stmt;
				}
				
			}
			return retVal;
		}
		
		/// <summary>
		/// Returns the new rowid, cast to int and also written to entity.Id, or -1 when Execute
		/// reports failure.
		/// </summary>
		public int Add(TableBase entity)
		{
			var table = _TypeToTable[entity.GetType()];
			var sql = BuilderInsertSQL(table);
			var stmt = GetPreparedStatement(sql);
			
			BindInstance(stmt, table, entity);
			bool retVal = stmt.Execute();
			int returnId = -1;
			if (retVal)
			{
				returnId = (int)_dbEngine.LastInsertRowId;
			}
			
			if (!ClearBindingsAndSave(sql,stmt))
			{
				stmt.Dispose();
			}
			
			entity.Id = returnId;
			
			return returnId;
			
		}
		
		public void BatchAdd<T>(ICollection<T> entities) where T:TableBase
		{
			var table = _TypeToTable[typeof(T)];
			var sql = BuilderInsertSQL(table);
			_dbEngine.Begin();
			
			// Starts as true, so an empty collection commits an empty transaction.
			bool ret = true;
			foreach(T t in entities)
			{
				TableBase entity = t;
				var stmt = GetPreparedStatement(sql);
				BindInstance(stmt, table, entity);
				
				// Each row gets up to three attempts; an exception counts as a failure and sleeps
				// 10 ms, and a false return is retried as well.
				int retryForSqlBusy = 3;
				do
				{
					try
					{
						ret = stmt.Execute();
					}
					catch(Exception e)
					{
						ret = false;
						Thread.Sleep(10);
					}
					retryForSqlBusy --;
				}
				while (retryForSqlBusy!=0 && ret == false);
				
				
				if (!ClearBindingsAndSave(sql,stmt))
				{
					stmt.Dispose();
				}
				
				// The first row that still fails after its retries stops the loop, and the whole
				// batch is rolled back.
				if (!ret)
				{
					break;
				}
			}
			
			if (ret)
			{
				_dbEngine.Commit();
			}
			else
			{
				_dbEngine.Rollback();
			}
			// The checkpoint runs after a commit and after a rollback alike.
			_dbEngine.CheckPoint ();
		}
		
		/// <summary>
		/// Returns null when no row has the id; the id is bound at the last parameter index, which
		/// is 1 for this single-placeholder SELECT.
		/// </summary>
		public T Select<T> (int id) where T : TableBase
		{
			Table table = _TypeToTable[typeof(T)];
			string sql = BuilderSelectSQL(table);
			Statement stmt = GetPreparedStatement(sql);
			
			int paramCount = stmt.BindParameterCount();
			stmt.BindParamInt(paramCount,id);
			
			TableBase instance = null;
			var hasRow = stmt.GetNextRow();
			if (hasRow)
			{
				instance = table.Instance;
				ParseToInstance(table, stmt , instance);
			}
			
			if (!ClearBindingsAndSave(sql,stmt))
			{
				stmt.Dispose();
			}

			return (T) instance;			
		}
		
		/// <summary>
		/// Unlike the data methods, returns null for an unregistered type instead of throwing.
		/// </summary>
		public Table GetTable<T>() where T : TableBase
		{
			if (_TypeToTable.ContainsKey(typeof(T)))
			{
				return _TypeToTable[typeof(T)];
			}
			return null;
		}
	
		
		/// <summary>
		/// Reads result column i into table.Columns[i]; BOOLEAN treats any nonzero integer as true,
		/// and DATE_TIME parses the stored text with DateTimeUtils.ParseDBDateTime.
		/// </summary>
		private void ParseToInstance(Table table, Statement stmt, TableBase entity)
		{
			var columns = table.Columns;
			for (int i = 0 ;i < columns.Count();i ++ )
			{
				Column column = columns[i];
				System.Type columnType = column.ColumnType;
				
				if (columnType.Equals(SqlType.INT))
				{
					int value = stmt.GetIntAt(i);
					table[column].SetValue(entity, value,null);
				}
				else if (columnType.Equals(SqlType.LONG))
				{
					var value = stmt.GetInt64At(i);
					table[column].SetValue(entity, value,null);
				}
				else if (columnType.Equals(SqlType.TEXT))
				{
					var value = stmt.GetTextAt(i);
					table[column].SetValue(entity, value, null);
				}
				else if (columnType.Equals(SqlType.FLOAT))
				{
					var value = stmt.GetDoubleAt(i);
					table[column].SetValue(entity, value, null);
				}
				else if (columnType.Equals(SqlType.BOOLEAN))
				{
					var value = stmt.GetIntAt(i);
					table[column].SetValue(entity, value != 0,null);
				}
				else if (columnType.Equals(SqlType.DATE_TIME))
				{
					var dateText = stmt.GetTextAt(i);
					table[column].SetValue(entity, DateTimeUtils.ParseDBDateTime(dateText), null);
				}
			}
		}
		
		/// <summary>
		/// Retries up to three times without delay when Execute returns false or throws
		/// AccessViolationException; any other exception propagates to the caller.
		/// </summary>
		public bool Update(TableBase entity)
		{
			var table = _TypeToTable[entity.GetType()];
			var sql = BuilderUpdateSQL(table);
			var  stmt = GetPreparedStatement(sql);
			BindInstance(stmt, table, entity);

			bool ret = false;
			int retryForSqlBusy = 3;
			do
			{
				try
				{
					ret = stmt.Execute();
				}
				catch(AccessViolationException e)
				{
				}
				retryForSqlBusy --;	
			}
			while (retryForSqlBusy!=0 && ret == false);
			
			if (!ClearBindingsAndSave(sql,stmt))
			{
				stmt.Dispose();
			}
			return ret;
		}
		
		/// <summary>
		/// Follows the same transaction pattern as BatchAdd, but retries only on
		/// AccessViolationException and without sleeping; it returns whether every row succeeded.
		/// </summary>
		public bool BatchUpdate<T>(ICollection<T> entities) where T:TableBase
		{
		    var table = _TypeToTable[typeof(T)];
			var sql = BuilderUpdateSQL(table);
			_dbEngine.Begin();
			bool ret = true;
			foreach(T t in entities)
			{
				TableBase entity = t;
				var stmt = GetPreparedStatement(sql);
				BindInstance(stmt, table, entity);

				int retryForSqlBusy = 3;
				do
				{
					
					try
					{
						ret = stmt.Execute();
					}
					catch(AccessViolationException e)
					{
						ret = false;
					}
					retryForSqlBusy --;
				}
				while (retryForSqlBusy!=0 && ret == false);
				
				if (!ClearBindingsAndSave(sql,stmt))
				{
					stmt.Dispose();
				}
				if (!ret)
				{
					break;
				}
			}
			
			if (ret)
			{
				_dbEngine.Commit();
			}
			else
			{
				_dbEngine.Rollback();
			}
			_dbEngine.CheckPoint ();
			return ret;
			
		}
		
		/// <summary>
		/// Only entity.Id is read and bound as the key value; the entity's other fields play no
		/// part.
		/// </summary>
		public bool Delete(TableBase entity)
		{
			var table = _TypeToTable[entity.GetType()];
			var sql = BuilderDeleteSQL(table);
			var stmt = GetPreparedStatement(sql);
			
			int paramCount = stmt.BindParameterCount();
			stmt.BindParamInt(paramCount, entity.Id);
			
			bool ret = stmt.Execute();
			if (!ClearBindingsAndSave(sql,stmt))
			{
				stmt.Dispose();
			}
			
			return ret;
		}
		
		/// <summary>
		/// Binds the id straight at index 1 and rolls back every delete in the batch when any
		/// single one returns false.
		/// </summary>
		public bool BatchDelete<T> (ICollection<T> entities) where T:TableBase
		{
			var table = _TypeToTable[typeof(T)];
			var sql = BuilderDeleteSQL(table);
			bool ret = true;
			_dbEngine.Begin();
			
			foreach (T t in entities)
			{
				TableBase entity = t;
				var stmt = GetPreparedStatement(sql);
				stmt.BindParamInt(1,entity.Id);
				ret = stmt.Execute();
				
				if (!ClearBindingsAndSave(sql,stmt))
				{
					stmt.Dispose();
				}
				if (!ret)
				{
					break;
				}
				
			}
			if (ret)
			{
				_dbEngine.Commit();
			}
			else
			{
				_dbEngine.Rollback();
			}
			_dbEngine.CheckPoint ();
			return ret;
		}
		
		/// <summary>
		/// Counts non-null primary-key values. The alias follows the table name so the where text
		/// can qualify columns with it, for example "SELECT COUNT(id) FROM book  b WHERE b.rpid =
		/// ?".
		/// </summary>
		public Int32 Count<T>(String where, IList<object> parameters)
		{
			var table = _TypeToTable[typeof(T)];
			string sql = "SELECT COUNT(" + table.PKColumn.Name + ") FROM " + 
				table.Name + "  " + table.Alias;
			
			if (!String.IsNullOrEmpty(where))
			{
				sql += " WHERE " + where;
			}
			return this.ExecuteScalar(sql, parameters);
		}

		/// <summary>
		/// Returns the first column of the first row as an int, or 0 when no row comes back;
		/// because the SQL text is the cache key, each distinct where string gets its own cached
		/// statement.
		/// </summary>
		public Int32 ExecuteScalar(String sql, IList<object> parameters)
		{
			Statement stmt = GetPreparedStatement(sql);
			BindParam(stmt,parameters);
			
			var rowsGet = stmt.GetNextRow();
			int count = 0;
			
			if (rowsGet)
			{
				count = stmt.GetIntAt(0);
			}
			
			if (!ClearBindingsAndSave(sql,stmt))
			{
				stmt.Dispose();   
			}
			
			return count;
		}
		
		/// <summary>
		/// Creates one entity from table.Instance per row and fills it by column index; a null or
		/// empty where returns every row.
		/// </summary>
		public IList<T> SelectWithCondition<T>(String where, IList<object> parameters) 
			where T : TableBase
		{
			var table = _TypeToTable[typeof(T)];
			var sql = "SELECT " + BuildColumnList(table) + " FROM " + 
				table.Name + "  " + table.Alias;
			
			if (!String.IsNullOrEmpty(where))
			{
				sql += " WHERE " + where;
			}
			
			IList<T> instances = new List<T>();
			Statement stmt = GetPreparedStatement(sql);
			
			BindParam(stmt,parameters);
			
			var hasRow = stmt.GetNextRow();
			
			while(hasRow)
			{
				var instance = table.Instance;
				ParseToInstance(table, stmt, instance);
				instances.Add((T)instance);
				hasRow = stmt.GetNextRow();
			}
			
			if (!ClearBindingsAndSave(sql,stmt))
			{
				stmt.Dispose();   
			}
			
			return instances;
		}
		
		public IList<T> SelectAll<T> ()
			where T : TableBase
		{
			return this.SelectWithCondition<T>(null, null);
		}


		/// <summary>
		/// A null or empty where deletes every row of the table.
		/// </summary>
		public bool DeleteWithCondition<T>(String where, IList<object> parameters) 
			where T : TableBase
		{
			var table = _TypeToTable[typeof(T)];
			var sql = "DELETE FROM " + table.Name;
			
			if  (!String.IsNullOrEmpty(where))
			{
				sql += " WHERE " + where;
			}
			
			var stmt = GetPreparedStatement(sql);
			
			BindParam(stmt, parameters);
			
			var ret = stmt.Execute();
			
			if (!ClearBindingsAndSave(sql,stmt))
			{
				stmt.Dispose();   
			}
			return ret;			
		}
		
		/// <summary>
		/// Binds parameters[i] at index i+1, choosing the call by the value's runtime type. A value
		/// of any other type is left unbound, and a null element throws when GetType is called.
		/// </summary>
		private void BindParam(Statement stmt, IList<object> parameters)
		{
			if (parameters != null)
			{
				for (int i = 0;i < parameters.Count(); i ++)
				{
					int idx = i + 1;
					var parameter = parameters[i];
					var type = parameter.GetType();
					
					if (type.Equals(SqlType.INT))
					{
						stmt.BindParamInt(idx,(int)parameter);
					}
					if (type.Equals(SqlType.LONG))
					{
						stmt.BindParamInt64(idx,(long)parameter);
					}
					else if (type.Equals(SqlType.FLOAT))
					{
						stmt.BindParamDouble(idx,(double)parameter);
					}
					else if (type.Equals(SqlType.TEXT))
					{
						stmt.BindParamText(idx,(String)parameter);
					}
					else if (type.Equals(SqlType.DATE_TIME))
					{
						stmt.BindParamText(idx,((DateTime)parameter).ToBBString());
					}
					else if (type.Equals(SqlType.BOOLEAN))
					{
						stmt.BindParamInt(idx,Convert.ToInt32((bool)parameter));
					}
				}
			}
		}
	}
}
