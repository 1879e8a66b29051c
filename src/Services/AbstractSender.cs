/*
 * Base of the senders: keeps the receivers that were added and, on Send, calls each one's
 * OnReceive with this sender.
 */
using System.Collections.Generic;

namespace Game.Services
{
	public abstract class AbstractSender : ISender
	{
		private readonly List<IReceiver> _receivers = new List<IReceiver>();

		public virtual void Send()
		{
			// a copy, so a receiver may remove itself while being told
			foreach (var receiver in _receivers.ToArray())
			{
				receiver.OnReceive(this);
			}
		}

		public void AddReceiver(IReceiver receiver)
		{
			if (!_receivers.Contains(receiver))
			{
				_receivers.Add(receiver);
			}
		}

		public void RemoveReceiver(IReceiver receiver)
		{
			_receivers.Remove(receiver);
		}

		public void RemoveAllReceivers()
		{
			_receivers.Clear();
		}
	}
}
