/*
 * Keeps one TCP connection to a fixed endpoint and paces outgoing requests, so that one is written
 * and the next waits for a reply or for a backlog. SendData puts most messages on a locked queue.
 * A get-data command instead goes into a single slot, and each newer one overwrites it. A timer
 * tick writes the next queued message, or writes the slot only when the queue is empty. The
 * _canWriteOnStream gate is cleared by every write and reopened when the Receiver created in
 * SetupConnection delivers a reply. SetupConnection must succeed before anything is sent, and a
 * write failure disposes the connection and publishes MsrmtConnectionAbruptlyClosed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;

namespace Measurement
{
	/// <summary>
	/// Receives one message body as read by Receiver, without its 8-byte packet header.
	/// </summary>
	public delegate void ReceivedDataHandler(byte[] data);

	public class MsrmtClient : IDisposable
	{
		#region Fields
		readonly IEventAggregator _events;
		TcpClient _client;
		NetworkStream _stream;
		Receiver _receiver;
		Queue<byte[]> _senderQueue;
		/// <summary>
		/// Guards _senderQueue, which SendData and ClearSenderQueue touch from callers' threads
		/// while GetAndSendFromQueue drains it on the timer thread.
		/// </summary>
		readonly object _isSenderQueueBusy = new object();
		IPEndPoint _ipEndPoint;
		/// <summary>
		/// Holds at most one pending get-data request; a newer one replaces an unsent older one, so
		/// only the latest goes out.
		/// </summary>
		byte[] _getGraphDataMessage;
		System.Timers.Timer _getFromQueueTimer;
		/// <summary>
		/// Serializes timer ticks with writes; WriteOnStream takes it again while the tick already
		/// holds it, which Monitor locks allow on the same thread.
		/// </summary>
		readonly object _writeOnStream = new object();
		/// <summary>
		/// True means the next tick may write. It is cleared after each write and set again by a
		/// reply, by a tick that finds nothing to send, or when the queue grows past 10.
		/// </summary>
		bool _canWriteOnStream;
		#endregion

		#region Public Event

		public event ReceivedDataHandler ReceivedData;

		#endregion

		#region Constructor

		public MsrmtClient(IPEndPoint endPoint, IEventAggregator events)
		{
			GuardClause.Confirm("Msrmt Client construtor", endPoint, events);
			this._events = events;
			_ipEndPoint = endPoint;
			_senderQueue = new System.Collections.Generic.Queue<byte[]>();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The same timeoutInterval, in milliseconds, sets both the receiver's polling period and
		/// the send timer's period. Any failure while connecting returns false, the exception is
		/// dropped, and no timer is started.
		/// </summary>
		public bool SetupConnection(int timeoutInterval)
		{
			if (_ipEndPoint == null)
				return false;

			var errorMessage = string.Empty;
			try
			{
				_client = new TcpClient();
				_client.Connect(_ipEndPoint.Address, _ipEndPoint.Port);
				_stream = _client.GetStream();
				_receiver = new Receiver(_stream, _events, timeoutInterval);
			}
			catch (Exception ex)
			{

				errorMessage = ex.ToString();
			}

			if (!string.IsNullOrEmpty(errorMessage))
			{
				return false;
			}

			// Opens the gate so the first tick can send straight away without waiting for a reply.
			_canWriteOnStream = true;
			_receiver.ReceivedData += _receiver_ReceivedData;

			this._getFromQueueTimer = new System.Timers.Timer(timeoutInterval);
			this._getFromQueueTimer.Elapsed += GetAndSendFromQueue;
			this._getFromQueueTimer.Start();

			return true;
		}

		public bool IsConnectionAvailable
		{
			get
			{
				return _client != null && _client.Client != null && _client.Connected;
			}
		}

		/// <summary>
		/// The gate is reopened only inside the subscriber check, so replies that arrive while
		/// nobody is subscribed leave it closed.
		/// </summary>
		void _receiver_ReceivedData(byte[] data)
		{
			if (ReceivedData != null)
			{
				ReceivedData(data);
				_canWriteOnStream = true;
			}
		}

		public void SendData(byte[] data, int commandID, bool forced = false)
		{
			if (commandID == (int)SAPI_CMDS.sapiCmdMeasGetData)
			{
				_getGraphDataMessage = data;
			}
			else
			{
				lock (_isSenderQueueBusy)
				{
					// Once more than 10 messages wait, for example 11, the gate is forced open
					// before the 12th is enqueued, so the backlog keeps moving without a reply.
					if (_senderQueue.Count > 10)
					{
						_canWriteOnStream = true;
					}

					_senderQueue.Enqueue(data);
				}
			}
		}

		/// <summary>
		/// Drops both the queue and the pending get-data request but leaves the gate as it is.
		/// </summary>
		public void ClearSenderQueue()
		{
			lock (_isSenderQueueBusy)
			{
				if (_senderQueue != null && _senderQueue.Count > 0)
				{
					_senderQueue.Clear();
				}
			}

			_getGraphDataMessage = null;
		}

		#endregion

		#region Private Methods

		void GetAndSendFromQueue(Object sender, ElapsedEventArgs e)
		{
			// Timer ticks can overlap; taking the write lock first keeps one request at a time
			// waiting for its reply.
			lock (_writeOnStream)
			if (!_canWriteOnStream)
			{
				Thread.Sleep(0);
			}
			else
			{
				byte[] rData = null;
				lock (_isSenderQueueBusy)
				{
					if (_senderQueue.Count > 0)
					{
						rData = _senderQueue.Dequeue();
					}
				}

				// Queued messages take priority, so the get-data slot is written only on a tick
				// where the queue was empty.
				if (rData == null && _getGraphDataMessage != null)
				{
					WriteOnStream(_getGraphDataMessage);
					_getGraphDataMessage = null;
				}
				else if (rData != null)
				{
					WriteOnStream(rData);
				}
				else
				{
					_canWriteOnStream = true;
				}
			}
		}

		/// <summary>
		/// An empty array or a disconnected client skips the write, but the gate is still cleared.
		/// After a failure, Dispose nulls _client, so later calls write nothing.
		/// </summary>
		void WriteOnStream(byte[] data)
		{
			lock (_writeOnStream)
			{
				try
				{
					if (data.Length > 0 && _client != null && _client.Client != null && _client.Connected)
					{
						_stream.Write(data, 0, data.Length);
					}

					_canWriteOnStream = false;
				}
				catch (Exception ex)
				{
					this.Dispose();
					_events.Publish(new MsrmtConnectionAbruptlyClosed { Message = ex.ToString() });
				}
			}
		}

		/// <summary>
		/// Stops the send timer first so no tick writes into a closing stream. Nulling the fields
		/// makes IsConnectionAvailable report false and lets a second call do nothing.
		/// </summary>
		public void Dispose()
		{
			if (this._getFromQueueTimer != null)
				this._getFromQueueTimer.Stop();

			if (_receiver != null)
				_receiver.StopReceiverThread();

			if (_stream != null)
				_stream.Close();

			if (_client != null)
				_client.Close();

			_getFromQueueTimer = null;
			_receiver = null;
			_stream = null;
			_client = null;
		}

		#endregion
	}
}
