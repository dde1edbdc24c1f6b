/*
 * Holds one model per static type, so T and T[] are separate slots; FindModel searches the stored
 * T[].
 */
using System;
using System.Collections.Generic;

// Models by type (arrays are types of their own).
public class DataBase : Singleton<DataBase>
{
	private readonly Dictionary<Type, object> models = new Dictionary<Type, object>();

	public T GetModel<T>()
	{
		object model;
		return models.TryGetValue(typeof(T), out model) ? (T)model : default(T);
	}

	public void SetModel<T>(T model)
	{
		// Storing null clears the slot, so GetModel then returns default(T).
		if (model == null)
		{
			models.Remove(typeof(T));
		}
		else
		{
			models[typeof(T)] = model;
		}
	}

	public void DeleteModel<T>()
	{
		models.Remove(typeof(T));
	}

	// Searches the stored T[].
	public T FindModel<T>(Predicate<T> match)
	{
		T[] list = GetModel<T[]>();
		if (list != null)
		{
			foreach (T model in list)
			{
				// Returns the first non-null match in array order.
				if (model != null && match(model))
				{
					return model;
				}
			}
		}
		return default(T);
	}
}
