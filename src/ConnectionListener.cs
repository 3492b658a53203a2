/*
 * Callback signature receiving a connection string and a TriggerEvent, returning nothing.
 */
using UnityEngine;


	public delegate void ConnectionListener(string conn, TriggerEvent evt);
