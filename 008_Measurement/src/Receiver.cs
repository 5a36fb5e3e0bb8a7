/*
 * Polls a NetworkStream on a timer and reads framed packets. Each packet has an 8-byte header: its
 * first four bytes, reversed and written as hex, must match SAPI_SIGNATURE, and its last four give
 * the body length. The body of that length is then read in full and handed to ReceivedData. A bad
 * signature, a stream that ends, or any exception publishes MsrmtConnectionAbruptlyClosed.
 * StopReceiverThread only stops the timer; the stream is closed by its owner.
 */
using System;
using System.Net.Sockets;
using System.Timers;
using System.Text;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;

namespace Measurement
{
	internal class Receiver
	{
		#region Fields

		NetworkStream _stream;
		byte[] _data;
		/// <summary>
		/// Compared case-insensitively with the lowercase hex produced by ByteArrayToString.
		/// </summary>
		private string SAPI_SIGNATURE = "4164616D";


		#endregion

		#region Internal Event

		internal event ReceivedDataHandler ReceivedData;
		private readonly IEventAggregator _events;

		#endregion

		#region Constructor

		System.Timers.Timer _receiveFromSmaartTimer;

		internal Receiver(NetworkStream stream, IEventAggregator events, int timeoutInterval)
		{
			GuardClause.Confirm("Receiver construtor", stream, events);
			this._stream = stream;
			this._events = events;

			this._receiveFromSmaartTimer = new System.Timers.Timer(timeoutInterval);
			this._receiveFromSmaartTimer.Elapsed += StartReceiverThread;
			this._receiveFromSmaartTimer.Start();
		}

		#endregion
		bool _isBusyReading = false;
		#region Private Methods
		void StartReceiverThread(Object sender, ElapsedEventArgs e)
		{

			// A tick that finds _isBusyReading set, or no data waiting, does nothing; otherwise
			// the reads block until the header and body are complete or the stream ends.
			if (_stream.DataAvailable && !_isBusyReading)
			{
				_isBusyReading = true;
				try
				{
					var packetHeaderData = new byte[8];

					if (ReadFully(packetHeaderData) == packetHeaderData.Length)
					{

						var packetHeaderSigData = new byte[4];
						var packetHeaderSizeData = new byte[4];

						// Header bytes 01 02 03 04 become 04 03 02 01, giving "04030201"; the size
						// bytes are copied unchanged.
						for (int i = 0; i < 4; i++)
						{
							//Big endian to Little endian
							packetHeaderSigData[3 - i] = packetHeaderData[i];
							packetHeaderSizeData[i] = packetHeaderData[i + 4];
						}

						var signatureDataHex = ByteArrayToString(packetHeaderSigData);
						// BitConverter uses machine byte order, so on a little-endian host the
						// bytes 10 00 00 00 give a size of 16.
						var msgSize = BitConverter.ToInt32(packetHeaderSizeData, 0);

						if (signatureDataHex.ToUpper() != SAPI_SIGNATURE.ToUpper())
						{
							throw new InvalidOperationException("Unexpected packet signature: " + signatureDataHex);
						}
						_data = new byte[msgSize];

						var length = ReadFully(_data);
						// A body cut short by the stream ending is dropped with no event.
						if (length == _data.Length)
						{
							_isBusyReading = false;
							ReceivedData(_data);
						}
					}
					else //Zero recived, close the connection
					{
						_isBusyReading = false;
						_events.Publish(new MsrmtConnectionAbruptlyClosed { Message = String.Empty });
					}
				}
				catch (Exception ex)
				{
					_events.Publish(new MsrmtConnectionAbruptlyClosed { Message = ex.ToString() });
				}
				finally
				{
					_isBusyReading = false;
				}

			}
		}


		internal void StopReceiverThread()
		{
			this._receiveFromSmaartTimer.Stop();
		}

		/// <summary>
		/// Loops because Read may return fewer bytes than asked; the total falls short only when
		/// Read returns 0 at the end of the stream.
		/// </summary>
		private int ReadFully(byte[] buffer)
		{
			int total = 0;
			while (total < buffer.Length)
			{
				int read = _stream.Read(buffer, total, buffer.Length - total);
				if (read == 0)
					break;
				total += read;
			}
			return total;
		}

		string ByteArrayToString(byte[] ba)
		{
			StringBuilder hex = new StringBuilder(ba.Length * 2);
			// Two lowercase hex digits per byte, for example 0x4A becomes "4a".
			foreach (byte b in ba)
				hex.AppendFormat("{0:x2}", b);
			return hex.ToString();
		}

		#endregion
	}
}
