/*
 * Wraps the game socket client for the rest of the client. It opens and closes the connection,
 * sends typed request messages through Emit, and turns server replies into one-shot callbacks or
 * promises. Reply listeners are created lazily, one per type, and cached. Each ListenOnce overload
 * attaches a handler to a listener and another to the global error event; whichever fires first
 * detaches both. HandleGameplayAction follows the same pattern but only accepts the reply whose
 * request id matches the message it sends.
 */
using System;
using System.Collections.Generic;
using Promises;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Exceptions;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Primus;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.Network;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Multiplayer.Ranking;
using UnityEngine;
using Pelsara.Primus.Messages;

namespace Pelsara.Mirage.Multiplayer {
	public class MultiplayerService {
		private ServiceReference<GamePrimusClient> socketClient;
		private ServiceReference<GameDataService> gameDataService;
		private ServiceReference<IRankingService> rankingService;
		private ServiceReference<CampaignService> campaignService;

		private bool connected;
		/// <summary>
		/// Keyed by concrete listener type. GetListener, ListenOnce and the detach closures all
		/// resolve through this cache, so RemoveCallback always reaches the same instance that
		/// AddCallback used.
		/// </summary>
		private Dictionary<Type, ServerMessageListener> listeners = new Dictionary<Type, ServerMessageListener>();

		/// <summary>
		/// Stays empty until Initialize receives startup data.
		/// </summary>
		private string serverVersion = string.Empty;

		public string ServerVersion {
			get {
				return serverVersion;
			}
		}

		public bool IsConnected {
			get {
				return connected;
			}
		}



		public void Initialize (ServerStartupData serverStartupData) {
			this.serverVersion = serverStartupData.ServerVersion;
		}

		/// <summary>
		/// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor. Initialize
		/// runs only on first creation, which subscribes the listener with
		/// MessageTypeListenerRegistry. Caching keeps it to one subscription per listener type, so
		/// each message is parsed once.
		/// </summary>
		private T GetOrCreateServerResponseListener<T> () where T : ServerMessageListener {
			var type = typeof(T);

			ServerMessageListener listener = null;
			if (!listeners.TryGetValue(type, out listener)) {
				listener = Activator.CreateInstance<T>();
				listener.Initialize();
				listeners[type] = listener;
			}

			return (T)listener;
		}

		/// <summary>
		/// The connected flag follows ConnectedEvent, not the returned promise. If the socket is
		/// already connected, the promise resolves at once, but the handler stays attached until
		/// the next ConnectedEvent.
		/// </summary>
		public Promises.IPromise Connect () {
			Action<bool, string> onConnectCallback = null;
			// Declaring the delegate as null first lets the lambda refer to itself and unsubscribe
			// after its first call.
			onConnectCallback = (success, message) => {
				PrimusClientEventManager.ConnectedEvent -= onConnectCallback;
				this.connected = success;
			};

			PrimusClientEventManager.ConnectedEvent += onConnectCallback;

			if (!socketClient.Reference.IsConnected) {
				return socketClient.Reference.Authenticate();
			}

			return Promise.Resolved();
		}

		public void Disconnect () {
			this.socketClient.Reference.Close();
		}

		private void OnConnect (bool success, string message) {
			this.connected = success;
		}

		private void OnError (int errorCode, string message) {

		}

		public TListener GetListener<TListener> () where TListener : ServerMessageListener {
			return this.GetOrCreateServerResponseListener<TListener>();
		}

		public TEmitter GetEmitter<TEmitter> () where TEmitter : class {
			return null;
		}

		/// <summary>
		/// Resolves on the next message of the listener type and rejects with a
		/// NetworkErrorException carrying the error code and text. The cancel action is discarded,
		/// so the wait ends only on a message or an error.
		/// </summary>
		public IPromise ListenOnce<TListener> () where TListener : ServerMessageListener {
			var promise = new Promise();
			this.ListenOnce<TListener>(
				() => { promise.Resolve(); },
				(code, message) => { promise.Reject(new NetworkErrorException(code, message)); },
				out Action cancelCallback);
			return promise;
		}

		/// <summary>
		/// Calling the returned cancel action detaches both handlers and leaves the promise
		/// pending.
		/// </summary>
		public IPromise ListenOnce<TListener> (out Action cancelCallback) where TListener : ServerMessageListener {
			var promise = new Promise();
			this.ListenOnce<TListener>(
				() => { promise.Resolve(); },
				(code, message) => { promise.Reject(new NetworkErrorException(code, message)); },
				out cancelCallback);
			return promise;
		}

		public void ListenOnce<TListener> (Action callback, Action<int, string> errorCallback, out Action cancelCallback) where TListener : ServerMessageListener {
			Action<int, string> networkErrorCallback = null;
			Action listenerCallback = null;
			// The delegates are captured by variable and assigned below. This closure therefore
			// removes the exact instances that were added.
			Action resetCallbacks = () => {
				this.GetListener<TListener>().RemoveCallback(listenerCallback);
				PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
			};

			cancelCallback = () => {
				resetCallbacks();
			};

			// The error event is global and does not filter by request, so any error except
			// MESSAGE_UNKNOWN ends this wait, even one caused by a different request.
			// MESSAGE_UNKNOWN is ignored and the wait continues.
			networkErrorCallback = (errorCode, errorMessage) => {
				var unknownError = (NetworkErrorType)errorCode;
				if (unknownError == NetworkErrorType.MESSAGE_UNKNOWN) {
					return;
				}

				resetCallbacks();
				errorCallback.Dispatch(errorCode, errorMessage);
			};

			// Detaching happens before the user callback runs. A callback that starts a new
			// ListenOnce on the same listener is therefore not removed, and the handlers are
			// already gone even if the callback throws.
			listenerCallback = () => {
				resetCallbacks();
				callback();
			};

			PrimusClientEventManager.ErrorEvent += networkErrorCallback;
			this.GetListener<TListener>().AddCallback(
				listenerCallback
			);
		}

		public IPromise<T> ListenOnce<TListener, T> () where TListener : ServerMessageListener<T> {
			return ListenOnce<TListener, T>(out Action cancelCallback);
		}

		public IPromise<T> ListenOnce<TListener, T> (out Action cancelCallback) where TListener : ServerMessageListener<T> {
			var promise = new Promise<T>();
			this.ListenOnce<TListener, T>(
				(callbackData) => { promise.Resolve(callbackData); },
				(code, message) => { promise.Reject(new NetworkErrorException(code, message)); },
				out cancelCallback);
			return promise;
		}


		/// <summary>
		/// Passes a null errorCallback, so an error silently detaches the handlers without
		/// notifying anyone.
		/// </summary>
		public void ListenOnce<TListener, T> (Action<T> callback) where TListener : ServerMessageListener<T> {
			this.ListenOnce<TListener, T>(callback, null, out Action cancelCallback);
		}

		public void ListenOnce<TListener, T> (Action<T> callback, out Action cancelCallback) where TListener : ServerMessageListener<T> {
			this.ListenOnce<TListener, T>(callback, null, out cancelCallback);
		}

		public void ListenOnce<TListener, T> (Action<T> callback, Action<int, string> errorCallback) where TListener : ServerMessageListener<T> {
			this.ListenOnce<TListener, T>(callback, errorCallback, out Action cancelCallback);
		}

		/// <summary>
		/// ServerMessageListener&lt;T&gt;.AddCallback inserts at the front and Invoke walks the
		/// list backwards, so waiters on the same listener run in the order they were added.
		/// </summary>
		public void ListenOnce<TListener, T> (Action<T> callback, Action<int, string> errorCallback, out Action cancelCallback) where TListener : ServerMessageListener<T> {
			Action<int, string> networkErrorCallback = null;
			Action<T> listenerCallback = null;
			Action resetCallbacks = () => {
				this.GetListener<TListener>().RemoveCallback(listenerCallback);
				PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
			};

			cancelCallback = () => {
				resetCallbacks();
			};

			networkErrorCallback = (errorCode, errorMessage) => {
				var unknownError = (NetworkErrorType)errorCode;
				if (unknownError == NetworkErrorType.MESSAGE_UNKNOWN) {
					return;
				}

				resetCallbacks();
				errorCallback.Dispatch(errorCode, errorMessage);
			};

			listenerCallback = (data) => {
				resetCallbacks();
				callback(data);
			};

			PrimusClientEventManager.ErrorEvent += networkErrorCallback;
			this.GetListener<TListener>().AddCallback(
				listenerCallback
			);
		}

		/// <summary>
		/// Subscribes before emitting, so a fast reply cannot arrive before the handler exists. No
		/// cancel action is returned; the promise settles only on the matching result or on an
		/// error. expiresAt is passed straight to Emit.
		/// </summary>
		public IPromise HandleGameplayAction (SendMatchMessage message, DateTime expiresAt) {
			var promise = new Promise();

			Action<int, string> networkErrorCallback = null;
			Action<MatchResultData> listenerCallback = null;
			Action resetCallbacks = () => {
				this.GetListener<MatchResultListener>().RemoveCallback(listenerCallback);
				PrimusClientEventManager.ErrorEvent -= networkErrorCallback;
			};

			networkErrorCallback = (errorCode, errorMessage) => {
				var unknownError = (NetworkErrorType)errorCode;
				if (unknownError == NetworkErrorType.MESSAGE_UNKNOWN) {
					return;
				}

				resetCallbacks();
				promise.Reject(new NetworkErrorException(errorCode, errorMessage));
			};

			listenerCallback = (data) => {
				// For example, with actions 7 and 8 in flight, this handler for request 7 skips
				// the result for 8 and keeps waiting.
				if (data.RequestId != message.RequestId) return;

				resetCallbacks();
				promise.Resolve();
			};

			PrimusClientEventManager.ErrorEvent += networkErrorCallback;
			this.GetListener<MatchResultListener>().AddCallback(
				listenerCallback
			);

			socketClient.Reference.Emit(message, expiresAt);

			return promise;
		}

		public void RequestStartupData () {
			// Sends the config hash stored under this PlayerPrefs key, or an empty string if none
			// has been stored.
			var localChecksum = PlayerPrefs.GetString("MIRAGE_CONFIG_HASH", string.Empty);
			socketClient.Reference.Emit(new MessageSendStartupDataRequest(localChecksum));
		}

		public void SendBuyProduct (IProduct product) {
			socketClient.Reference.Emit(new MessageSendShopBuy(product.ProductId));
		}

		public void SendBuyCardOffer (int offerIndex) {
			socketClient.Reference.Emit(new MessageSendShopBuyCard(offerIndex));
		}

		public void SendStartMatchmaking () {
			var deckId = this.gameDataService.Reference.SelectedDeckID;
			// The game mode goes out as the lowercased ToString of the GameType value.
			var gameMode = this.gameDataService.Reference.GameType.ToString().ToLower();

			socketClient.Reference.Emit(new MessageSendMatchmakingStart(deckId, gameMode));
		}

		public void SendCancelMatchmaking () {
			socketClient.Reference.Emit(new MessageSendMatchmakingCancel());
		}

		public void SendStartSingleplayer () {
			var deckId = this.gameDataService.Reference.SelectedDeckID;
			// Requires a selected stage; a null SelectedStage throws here before anything is sent.
			var stageId = this.campaignService.Reference.SelectedStage.Id;
			socketClient.Reference.Emit(new MessageSendSingleplayerStart(deckId, stageId));
		}

		public void SendResume (string matchId) {
			socketClient.Reference.Emit(new MessageSendMatchResume(matchId));
		}

		public void SendForfeit (string matchId) {
			socketClient.Reference.Emit(new MessageSendMatchForfeit(matchId));
		}

		public void SendDeckUpdate (DeckTemplate deck) {
			socketClient.Reference.Emit(new MessageSendDeckUpdate(deck));
		}

		public void SendDeckCreate (DeckTemplate deck) {
			socketClient.Reference.Emit(new MessageSendDeckCreate(deck));
		}

		public void SendDeckDelete (string deckId) {
			socketClient.Reference.Emit(new MessageSendDeckDelete(deckId));
		}

		public void SendFuseCard (string templateId) {
			socketClient.Reference.Emit(new MessageSendFuseCard(templateId));
		}

		public void SendUnlockCard (string templateId) {
			socketClient.Reference.Emit(new MessageSendUnlockCard(templateId));
		}

		/// <summary>
		/// Builds the same message type as SendBuyProduct, but from a raw package id instead of an
		/// IProduct.
		/// </summary>
		public void SendBuyShopItem (string packageId) {
			socketClient.Reference.Emit(new MessageSendShopBuy(packageId));
		}

		public void SendStorePurchase (ReceiptData receipt) {
			socketClient.Reference.Emit(new MessageSendStorePurchase(receipt));
		}

		public void SendCompleteQuest (int questIndex) {
			socketClient.Reference.Emit(new MessageSendQuestComplete(questIndex));
		}

		public void SendCancelQuest (int questIndex) {
			socketClient.Reference.Emit(new MessageSendQuestCancel(questIndex));
		}

		public void SendQuestRefresh () {
			socketClient.Reference.Emit(new MessageSendQuestRefresh());
		}

		public void SendQuestGet () {
			socketClient.Reference.Emit(new MessageSendQuestGet());
		}

		public void SendUserProductsRequest () {
			socketClient.Reference.Emit(new MessageSendUserProductsRequest());
		}

		public void SendPlayerGameInfoRequest () {
			socketClient.Reference.Emit(new MessageSendPlayerGameInfoRequest());
		}

		public void SendServerTimeRequest () {
			socketClient.Reference.Emit(new MessageSendServerTimeRequest());
		}

		internal void SendAdWacthed (string adId)
        {
			socketClient.Reference.Emit(new MessageSendAdWatched(adId));
		}

		/// <summary>
		/// Emits whatever message it is given, unchanged.
		/// </summary>
		public void SendCheatMessage (BaseSocketMessage message) {
			socketClient.Reference.Emit(message);
		}

		public void SendGrantDecks () {
			socketClient.Reference.Emit(new MessageSendGrantDecks());
		}

		public void SendGetReward (string rewardId) {
			socketClient.Reference.Emit(new MessageSendGetReward(rewardId));
		}

		public void SendAddQuestProgress (int questId) {
			socketClient.Reference.Emit(new MessageSendQuestProgress(questId));
		}
	}
}
