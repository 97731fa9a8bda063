/*
 * Keeps a static registry of client models by id, which every constructor joins. For each id, at
 * most one model of each exact runtime type is kept, so a second model of the same type under an
 * id replaces the first. Lookups return the most recently registered match of the requested type.
 * The generic subclass adds typed lookups over the same registry.
 */
using System.Collections.Generic;

namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// A model of the match that the server's results name by id.
	/// Models of different kinds may share an id (a card and the unit it became).
	/// </summary>
	public abstract class ClientModel
	{
		private static Dictionary<string, List<ClientModel>> modelsById = new Dictionary<string, List<ClientModel>>();

		private string id;

		protected ClientModel(string id)
		{
			this.id = id;
			// Runs in the base constructor, so the model is registered before any derived
			// constructor body runs.
			Register(this);
		}

		public string Id
		{
			get
			{
				return id;
			}
		}

		public static ClientModel FromId(string id)
		{
			ClientModel model;
			TryGetFromId(id, out model);
			return model;
		}

		public static bool TryGetFromId(string id, out ClientModel model)
		{
			model = Find<ClientModel>(id);
			return model != null;
		}

		public static List<ClientModel> GetAll()
		{
			List<ClientModel> models = new List<ClientModel>();
			foreach (List<ClientModel> modelsOfId in modelsById.Values)
			{
				models.AddRange(modelsOfId);
			}
			return models;
		}

		public static void ClearAll()
		{
			modelsById.Clear();
		}

		protected static T Find<T>(string id) where T : ClientModel
		{
			List<ClientModel> modelsOfId;
			if (id == null || !modelsById.TryGetValue(id, out modelsOfId))
			{
				return null;
			}
			// Scanning from the end returns the newest match: with types A then B registered under
			// one id, Find<ClientModel> returns B.
			for (int i = modelsOfId.Count - 1; i >= 0; i--)
			{
				T model = modelsOfId[i] as T;
				if (model != null)
				{
					return model;
				}
			}
			return null;
		}

		private static void Register(ClientModel model)
		{
			// Models with a null id are never registered, so lookups never find them.
			if (model.id == null)
			{
				return;
			}
			List<ClientModel> modelsOfId;
			if (!modelsById.TryGetValue(model.id, out modelsOfId))
			{
				modelsOfId = new List<ClientModel>();
				modelsById[model.id] = modelsOfId;
			}
			modelsOfId.RemoveAll(m => m.GetType() == model.GetType());
			modelsOfId.Add(model);
		}
	}

	public abstract class ClientModel<T> : ClientModel where T : ClientModel
	{
		protected ClientModel(string id) : base(id)
		{
		}

		public static new T FromId(string id)
		{
			return Find<T>(id);
		}

		public static bool TryGetFromId(string id, out T model)
		{
			model = Find<T>(id);
			return model != null;
		}

		public static new List<T> GetAll()
		{
			List<T> models = new List<T>();
			foreach (ClientModel model in ClientModel.GetAll())
			{
				T typedModel = model as T;
				if (typedModel != null)
				{
					models.Add(typedModel);
				}
			}
			return models;
		}
	}
}
