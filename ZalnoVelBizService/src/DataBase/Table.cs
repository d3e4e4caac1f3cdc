/*
 * Holds mapping data for one entity type: a name, an alias, a map from each Column to its
 * PropertyInfo, and a primary key column that is found lazily. Instance builds one template object
 * and hands out clones of it; DBUtils.AddDBVersion uses it to get a new SystemX.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.DataBase
{
    public sealed class Table
    {
        private Column _PKColumn;
        private TableBase _Instance;
        private IDictionary<Column, PropertyInfo> _columnToProperty = new Dictionary<Column, PropertyInfo>();
        private Type _PersistentType;

        public Table(Type type)
        {
            _PersistentType = type;
        }
        public string Name { get; set; }
        public string Alias { get; set; }
        public TableBase Instance
        {
            get
            {
                // The type needs a public parameterless constructor. Each read returns Clone of
                // the cached object, never the cached object itself.
                if (_Instance == null)
                {
                    ConstructorInfo ctor = _PersistentType.GetConstructor(Type.EmptyTypes);
                    _Instance = ctor.Invoke(new object[] { }) as TableBase;
                }
                return _Instance.Clone() as TableBase;
            }
        }
        public PropertyInfo this[Column column]
        {
            get
            {
                if (!_columnToProperty.ContainsKey(column))
                    return null;
                return _columnToProperty[column];
            }
            set
            {
                // A column can be mapped only once, and mapping it again throws; reading an
                // unmapped column returns null.
                if (_columnToProperty.ContainsKey(column))
                    throw new Exception("exist column");
                _columnToProperty[column] = value;
            }
        }
        public List<Column> Columns
        {
            get
            {
                return new List<Column>(_columnToProperty.Keys);
            }
        }
        public Column PKColumn
        {
            get
            {
                // Caches the first column marked IsPrimaryKey in dictionary order. If none is
                // marked, the result stays null and the map is scanned again on each read.
                if (_PKColumn == null)
                {
                    foreach (var kv in _columnToProperty)
                    {
                        if (kv.Key.IsPrimaryKey)
                        {
                            _PKColumn = kv.Key;
                            break;
                        }
                    }
                }
                return _PKColumn;
            }
        }
    }
}
