/*
 * Exception type that carries only a message string.
 */
using UnityEngine;
using System;

namespace RESTClient
{
	public class ParseResponseException : Exception
	{
		public ParseResponseException(string message) : base(message)
		{
		}
	}
}
