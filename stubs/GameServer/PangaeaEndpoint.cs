// Stand-in for the Pangaea login service: each device user is a player of its own; the socket at /primus carries the game.
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Mirage.GameServer
{
	public class PangaeaEndpoint
	{
		private static readonly byte[] TOKEN_KEY = Encoding.UTF8.GetBytes("mirage-stand-in-session");

		private readonly PlayerStore store;

		public PangaeaEndpoint(PlayerStore store)
		{
			this.store = store;
		}

		public async Task Handle(HttpListenerContext context)
		{
			try
			{
				string path = context.Request.Url.AbsolutePath.TrimEnd('/');
				if (path == "/primus" && context.Request.IsWebSocketRequest)
				{
					await AcceptSocket(context);
					return;
				}

				if (path.StartsWith("/localization/") && path.EndsWith(".csv"))
				{
					string file = store.LocalizationFile(Path.GetFileNameWithoutExtension(path));
					Respond(context, file == null ? 404 : 200, file == null ? "UNKNOWN" : File.ReadAllText(file));
					return;
				}

				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				switch (path)
				{
					case "/pangaea/authenticate":
						Respond(context, 200, Authenticate(JObject.Parse(body)).ToString());
						break;
					case "/pangaea/services":
						if (UserOf(context.Request.Headers["Authorization"]?.Replace("Bearer ", string.Empty)) == null)
						{
							Respond(context, 401, "AUTH_FAILED");
							break;
						}
						Respond(context, 200, AuthenticateService(JObject.Parse(body)).ToString());
						break;
					default:
						Respond(context, 404, "UNKNOWN");
						break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[GameServer] " + e);
				try
				{
					Respond(context, 500, "UNKNOWN");
				}
				catch (Exception)
				{
				}
			}
		}

		private JObject Authenticate(JObject credentials)
		{
			string user = (string)credentials["userId"];
			Console.WriteLine("[GameServer] login of device user {0}", user);
			lock (store.Sync)
			{
				store.Load(user);
				return new JObject { ["userId"] = store.Uid, ["token"] = user + "." + Signature(user) };
			}
		}

		private JObject AuthenticateService(JObject credentials)
		{
			Console.WriteLine("[GameServer] {0} account {1} linked", credentials["serviceId"], credentials["serviceUserId"]);

			lock (store.Sync)
			{
				if ((string)credentials["serviceId"] == "kongregate" && store.Session != null && store.Player["kongLinked"] == null)
				{
					store.Player["kongLinked"] = true;
					store.Session.Send((int)SocketReceiveMessageType.KONG_LOGIN_REWARD, store.GrantRewards(store.Config["kongLoginReward"]));
					store.Save();
				}
			}

			return new JObject { ["serviceId"] = credentials["serviceId"], ["serviceUserId"] = credentials["serviceUserId"] };
		}

		private async Task AcceptSocket(HttpListenerContext context)
		{
			string user = UserOf(context.Request.QueryString["token"]);
			if (user == null)
			{
				Respond(context, 401, "AUTH_FAILED");
				return;
			}

			HttpListenerWebSocketContext socketContext = await context.AcceptWebSocketAsync(null);
			SocketSession session = new SocketSession(store, socketContext.WebSocket);
			lock (store.Sync)
			{
				store.Load(user);
				store.Session = session;
			}

			Console.WriteLine("[GameServer] socket open");
			await session.Run();
			Console.WriteLine("[GameServer] socket closed");
		}

		// A session token is the device user and its signature, so it stays good when the server restarts, as a client reconnecting expects; null when it isn't one.
		private static string UserOf(string token)
		{
			int dot = token == null ? -1 : token.LastIndexOf('.');
			return dot > 0 && token.Substring(dot + 1) == Signature(token.Substring(0, dot)) ? token.Substring(0, dot) : null;
		}

		private static string Signature(string session)
		{
			return Convert.ToHexString(HMACSHA256.HashData(TOKEN_KEY, Encoding.UTF8.GetBytes(session))).ToLowerInvariant();
		}

		private static void Respond(HttpListenerContext context, int status, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
