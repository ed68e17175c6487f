/*
 * Carries received message text as read-only event data for handlers.
 */
using System;

namespace InSimClient
{
	public class Message : EventArgs
	{
		private string _Message;

		public string Text
		{
			get
			{
				return _Message;
			}
		}

		internal Message(string text)
		{
			_Message = text;
		}
	}
}
