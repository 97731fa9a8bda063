/*
 * Mirrors the player's resources from the server. Initialize builds a lookup by id from the
 * startup data and subscribes to every multiplayer listener that carries a user data update, so
 * server messages overwrite amounts in place. Callers hold the same Resource objects, whose change
 * events then fire. Initialize must run before any getter is used.
 */
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Multiplayer;
using UnityEngine;

namespace Pelsara.Mirage.Resources
{
	public class RemoteResourceService : IResourceService
	{
		private bool initialized;
		private Dictionary<string, Resource> resourcesById;

		private ServiceReference<MultiplayerService> multiplayerService;

		public void Initialize(ServerStartupData startupData)
		{
			if (initialized)
			{
				Debug.LogWarning("The service was already initialized.");
				return;
			}

			// ToDictionary throws if two resources share the same id.
			resourcesById = startupData.UserResources.ToDictionary(resource => resource.Id);

			MultiplayerService multiplayerClient = multiplayerService.Reference;

			// Some listeners carry the update inside a larger payload, so a lambda picks it out.
			multiplayerClient.GetListener<MatchRewardListener>().AddCallback(matchEndData => UpdateResources(matchEndData.UserDataUpdate));
			multiplayerClient.GetListener<Shop.ReceiveShopItemListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<Shop.ReceiveCardItemListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<Shop.ReceiveStoreItemListener>().AddCallback(storeItemData => UpdateResources(storeItemData.userDataUpdate));
			multiplayerClient.GetListener<QuestRewardListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<ReceiveAdRewardListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<ReceiveKongLoginRewardListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<ReceivePlayerGameInfoListener>().AddCallback((context, userDataUpdate) => UpdateResources(userDataUpdate));
			multiplayerClient.GetListener<CardUnlockedListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<CardFusedListener>().AddCallback((cardDataUpdate, userDataUpdate) => UpdateResources(userDataUpdate));
			multiplayerClient.GetListener<ReceiveRewardListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<ReceiveCardsListener>().AddCallback(UpdateResources);
			multiplayerClient.GetListener<ReceiveResourcesListener>().AddCallback(UpdateResources);

			initialized = true;
		}

		public int GetAmount<T>() where T : Resource
		{
			// Throws if no resource of that type exists, because GetResource returns null in that
			// case.
			return GetResource<T>().Amount;
		}

		public int GetAmount(string resourceId)
		{
			return GetResource(resourceId).Amount;
		}

		public T GetResource<T>() where T : Resource
		{
			// Takes the first resource of the type in dictionary order; if several share a type,
			// which one comes first is not fixed.
			return resourcesById.Values.OfType<T>().FirstOrDefault();
		}

		public Resource GetResource(string resourceId)
		{
			Resource resource;
			// An unknown id gives null rather than throwing.
			resourcesById.TryGetValue(resourceId, out resource);
			return resource;
		}

		private void UpdateResources(UserDataUpdate userDataUpdate)
		{
			userDataUpdate.ForEachResourceChange((resourceId, dataUpdate) =>
			{
				Resource resource = GetResource(resourceId);
				// Changes for ids not in the startup data are dropped; each amount is set to the
				// server's current value, not added to it.
				if (resource != null)
				{
					resource.UpdateAmount(dataUpdate.Current);
				}
			});
		}
	}
}
