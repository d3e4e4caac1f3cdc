/*
 * Keeps an in-memory cache of entities keyed by their Id, with every access locked on the buffer
 * object. The add, update and delete methods catch any exception and return false instead of
 * throwing. Both fetch methods return new lists.
 */
using System;
using System.Collections.Generic;
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.BizService.DataBase
{
	public class DBBuffer<T> where T : TableBase
	{
		/// <summary>
		/// Keyed by entity.Id, so two entities that share an Id cannot both be held.
		/// </summary>
		private IDictionary<int ,T> buff = new Dictionary<int ,T>();
		
		public DBBuffer (Table table) 
		{
			
		}
		
		/// <summary>
		/// Returns false when the Id is already present, because Dictionary.Add throws and the
		/// exception is caught.
		/// </summary>
		public bool Add(T entity)
		{
			try
			{
				lock(this)
				{
					buff.Add(entity.Id , entity);
				}
				return true;
			}
			catch(Exception e)
			{
				return false;
			}
		}


		/// <summary>
		/// Entries added before a duplicate Id stay in the buffer even though the method returns
		/// false.
		/// </summary>
		public bool BatchAdd(ICollection<T> entities)
		{
			try
			{
				lock(this)
				{
					foreach (T t in entities)
					{
						buff.Add(t.Id , t);
					}
				}
				return true;
			}
			catch (Exception e)
			{
				return false;
			}
		}
		
		public ICollection<T> FetchAll()
		{
			ICollection<T> entities;
			lock(this)
			{
				// Returns a copy of the value collection, so later changes to the buffer
				// do not show through it.
				entities = new List<T>(buff.Values);
			}
			return entities;
		}
		
		public delegate bool SelectDelegate(T entity);
		
		/// <summary>
		/// The condition runs while the lock is held, so it must not call back into this buffer
		/// from another thread and wait on it.
		/// </summary>
		public ICollection<T> FetchByCondition(SelectDelegate condition)
		{
			lock(this)
			{
				var entities = new List<T>();
				foreach(T t in buff.Values)
				{
					if (condition(t))
					{
						entities.Add(t);
					}
				}
				return entities;
			}
		}
		
		/// <summary>
		/// Removing an Id that is not present still returns true.
		/// </summary>
		public bool Delete(T entity)
		{
			try
			{
				lock(this)
				{
					buff.Remove(entity.Id);
				}
				return true;
			}
			catch(Exception e)
			{
				return false;
			}
		}
		
		public bool BatchDelete(ICollection<T> entities)
		{
			try
			{
				lock(this)
				{
					foreach (T t in entities)
					{
						buff.Remove(t.Id);
					}
				}
				return true;
			}
			catch (Exception e)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Works as an upsert: removing first lets Add succeed whether or not the Id was already
		/// there.
		/// </summary>
		public bool Update(T entity)
		{
			try
			{
				lock(this)
				{
					buff.Remove(entity.Id);
					buff.Add(entity.Id , entity);
				}
				return true;
			}
			catch(Exception e)
			{
				return false;
			}
		}
		
		public bool BatchUpdate(ICollection<T> entities)
		{
			try
			{
				lock(this)
				{
					foreach(T t in entities)
					{
						buff.Remove(t.Id);
						buff.Add(t.Id , t);
					}
				}
				return true;
			}
			catch(Exception e)
			{
				return false;
			}
		}
	}
}
