/*
 * One server environment, set in the inspector and read-only at runtime: its key, description,
 * credential storage key, host and port.
 */
using System;
using UnityEngine;

namespace Pelsara.Pangaea.Client
{
	[Serializable]
	public class PangaeaEnvironment
	{
		[SerializeField]
		private string key;
		[SerializeField]
		private string description;
		[SerializeField]
		private string credentialsStorageKey;
		[SerializeField]
		private string host;
		[SerializeField]
		private int port;

		public string Key => key;

		public string Description => description;

		public string CredentialsStorageKey => credentialsStorageKey;

		public string Host => host;

		public int Port => port;
	}
}
