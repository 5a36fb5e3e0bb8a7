// Stand-in for the outside measurement application that 008 Measurement talks to (another program, not
// rebuilt), written from that code's calls (SAPIConnectionManager, MsrmtClient, Receiver and the SAPICmd*
// messages). It answers the discovery broadcast (UDP to port 25000) with a reply on TCP to the sender, and
// each request on its command port in the form the program reads, keeping what a request sets: the current
// group of each kind, running measurements, averaging, inserted delays and the generator's state and level
// (a trace asked to be captured is acknowledged; nothing reads captured traces back).
// Its measurements are a plain model: a spectrum group and two transfer groups of microphones, each of which
// hears the generator after its own arrival time (what Find Delay reports). A transfer trace is flat in level
// with the phase of the arrival time less the inserted delay, over 1/3-octave bands; a spectrum trace is the
// generator's level, or the noise floor while it is off.
//
// Usage: MeasurementApp [commandPort [spectrumTypeCode transferTypeCode]]
//        (26000, the program's default port, and the group-type codes 0 and 1 unless given)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MeasurementApp
{
    internal class Channel
    {
        public string Name;
        public float ArrivalMs;
        public float DelayMs;
        public int Average;
        public bool Running;
    }

    internal class Group
    {
        public int Type;
        public string Name;
        public List<Channel> Channels = new List<Channel>();
    }

    internal class Reply
    {
        public int Error;
        public string Text = string.Empty;
        public List<KeyValuePair<int, float[]>> Blocks;
    }

    internal static class Program
    {
        private const int DiscoveryPort = 25000;
        private static readonly byte[] DiscoveryId = { 0x67, 0x6E, 0x69, 0x70 };
        private const int Signature = 0x4164616D;
        private const int ErrorMissingParameters = 103, ErrorInvalidCommand = 102, ErrorNotRunning = 105;
        private const int DataFreq = 1, DataMag = 2, DataPhase = 4, DataCoh = 8;
        private const float NoiseFloor = -100f;

        private static readonly object Lock = new object();
        private static readonly List<Group> Groups = new List<Group>();
        private static readonly Dictionary<int, string> CurrentGroup = new Dictionary<int, string>();
        private static int _specType, _xferType, _commandPort;
        private static bool _generatorOn;
        private static float _generatorGain = -20f;

        private static void Main(string[] args)
        {
            _commandPort = args.Length > 0 ? int.Parse(args[0]) : 26000;
            _specType = args.Length > 2 ? int.Parse(args[1]) : 0;
            _xferType = args.Length > 2 ? int.Parse(args[2]) : 1;
            AddGroup(_specType, "RTA", "Mic A@0", "Mic B@0");
            AddGroup(_xferType, "Main", "Main L@3.2", "Main R@3.4");
            AddGroup(_xferType, "Fill", "Fill 1@12.5");

            var commands = new TcpListener(IPAddress.Any, _commandPort);
            commands.Start();
            var discovery = new UdpClient(new IPEndPoint(IPAddress.Any, DiscoveryPort));
            new Thread(() => AnswerDiscovery(discovery)) { IsBackground = true }.Start();
            Console.WriteLine("ready {0}", _commandPort);
            while (true)
            {
                var client = commands.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void AddGroup(int type, string name, params string[] channels)
        {
            var group = new Group { Type = type, Name = name };
            foreach (var channel in channels)
            {
                var parts = channel.Split('@');
                group.Channels.Add(new Channel { Name = parts[0], ArrivalMs = float.Parse(parts[1], CultureInfo.InvariantCulture) });
            }
            Groups.Add(group);
            if (!CurrentGroup.ContainsKey(type))
                CurrentGroup[type] = name;
        }

        /// <summary>
        /// The broadcast carries the discovery ID and the port to connect back to; the reply on that
        /// connection carries the ID and the command port. The program starts listening just after it
        /// broadcasts, so the connection is tried a few times.
        /// </summary>
        private static void AnswerDiscovery(UdpClient discovery)
        {
            while (true)
            {
                var sender = new IPEndPoint(IPAddress.Any, 0);
                var payload = discovery.Receive(ref sender);
                if (payload.Length < 8 || !payload.Take(4).SequenceEqual(DiscoveryId))
                    continue;
                var replyPort = BitConverter.ToInt32(payload, 4);
                var reply = DiscoveryId.Concat(BitConverter.GetBytes(_commandPort)).ToArray();
                for (int attempt = 0; attempt < 20; attempt++)
                {
                    try
                    {
                        using (var client = new TcpClient())
                        {
                            client.Connect(sender.Address, replyPort);
                            client.GetStream().Write(reply, 0, reply.Length);
                        }
                        break;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        var header = ReadExactly(stream, 8);
                        if (BitConverter.ToInt32(header, 0) != Signature)
                            return;
                        var message = ReadExactly(stream, BitConverter.ToInt32(header, 4));
                        var messageId = BitConverter.ToInt32(message, 8);
                        var command = BitConverter.ToInt32(message, 12);
                        var paramsSize = Math.Min(BitConverter.ToInt32(message, 20), message.Length - 24);
                        var text = Encoding.UTF8.GetString(message, 24, Math.Max(paramsSize, 0)).TrimEnd('\0');
                        Reply reply;
                        lock (Lock)
                            reply = Answer(command, text, Parse(text));
                        var packet = Frame(messageId, command, reply);
                        stream.Write(packet, 0, packet.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                    throw new IOException("closed");
                read += n;
            }
            return data;
        }

        private static Dictionary<string, string> Parse(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    values[line.Substring(0, colon)] = line.Substring(colon + 1).Replace("\"", "").Trim();
            }
            return values;
        }

        private static byte[] Frame(int messageId, int command, Reply reply)
        {
            var body = new List<byte>();
            var text = Encoding.UTF8.GetBytes(reply.Text);
            foreach (var field in new[] { 1, 1, messageId, command, reply.Error, text.Length })
                body.AddRange(BitConverter.GetBytes(field));
            body.AddRange(text);
            if (reply.Blocks != null)
            {
                body.AddRange(BitConverter.GetBytes(reply.Blocks.Count));
                foreach (var block in reply.Blocks)
                {
                    body.AddRange(BitConverter.GetBytes(block.Key));
                    body.AddRange(BitConverter.GetBytes(block.Value.Length * 4));
                    foreach (var value in block.Value)
                        body.AddRange(BitConverter.GetBytes(value));
                }
            }
            var packet = new List<byte>(BitConverter.GetBytes(Signature));
            packet.AddRange(BitConverter.GetBytes(body.Count));
            packet.AddRange(body);
            return packet.ToArray();
        }

        private static string Lines(params string[] lines)
        {
            return string.Join("\n", lines);
        }

        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static Reply Answer(int command, string text, Dictionary<string, string> p)
        {
            string value;
            int type;
            if (!p.TryGetValue("Type", out value) || !int.TryParse(value, out type))
                type = -1;
            var group = p.TryGetValue("Group", out value) ? Groups.FirstOrDefault(g => g.Type == type && g.Name == value) : null;
            var channel = p.TryGetValue("Meas", out value) ? FindChannel(value, group, type) : null;
            var owner = channel == null ? null : Groups.First(g => g.Channels.Contains(channel));
            var missing = new Reply { Error = ErrorMissingParameters };
            float number;

            switch (command)
            {
                case 0: // echo
                    return new Reply { Text = text };
                case 100: // group names
                    var names = Groups.Where(g => g.Type == type).Select(g => "\"" + g.Name + "\"").ToList();
                    return new Reply { Text = Lines("Type:" + type, "Num:" + names.Count, "Members:" + string.Join(",", names)) };
                case 101: // group status
                    if (group == null)
                        return missing;
                    return new Reply { Text = Lines("Group:" + group.Name, "Type:" + type, "Num:" + group.Channels.Count,
                        "Members:" + string.Join(",", group.Channels.Select(c => "\"" + c.Name + "\"")),
                        "Running:" + string.Join(",", group.Channels.Where(c => c.Running).Select(c => "\"" + c.Name + "\""))) };
                case 102: // set current group
                    if (group == null)
                        return missing;
                    CurrentGroup[type] = group.Name;
                    return new Reply { Text = Lines("Group:" + group.Name, "Type:" + type) };
                case 103: // current group
                    return CurrentGroup.TryGetValue(type, out value) ? new Reply { Text = Lines("Group:" + value, "Type:" + type) } : missing;
                case 200: // stop
                case 201: // start
                    if (channel == null)
                        return missing;
                    channel.Running = command == 201;
                    return new Reply { Text = Lines("Type:" + owner.Type, "Meas:" + channel.Name) };
                case 202: // measurement status
                    return channel == null ? missing : new Reply { Text = Status(owner, channel) };
                case 203: // measurement data
                    if (channel == null)
                        return missing;
                    if (!channel.Running)
                        return new Reply { Error = ErrorNotRunning };
                    return new Reply { Text = Status(owner, channel), Blocks = Trace(owner, channel) };
                case 300: // averaging
                    if (channel == null || !p.TryGetValue("Avg", out value) || !int.TryParse(value, out channel.Average))
                        return missing;
                    return new Reply { Text = Lines("Type:" + owner.Type, "Meas:" + channel.Name, "Avg:" + channel.Average) };
                case 400: // set delay
                    if (channel == null || !p.TryGetValue("Delay", out value) || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out channel.DelayMs))
                        return missing;
                    return new Reply { Text = Lines("Meas:" + channel.Name, "Delay:" + Number(channel.DelayMs)) };
                case 401: // find delay
                    return channel == null ? missing : new Reply { Text = Lines("Meas:" + channel.Name, "Delay:" + Number(channel.ArrivalMs)) };
                case 500: // generator stop
                case 501: // generator start
                    _generatorOn = command == 501;
                    return new Reply();
                case 502: // generator level
                    if (!p.TryGetValue("Gain", out value) || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        return missing;
                    _generatorGain = number;
                    return new Reply { Text = "Gain:" + Number(_generatorGain) };
                case 503: // generator status
                    return new Reply { Text = Lines("State:" + (_generatorOn ? 1 : 0), "Gain:" + Number(_generatorGain), "Noise:Pink") };
                case 600: // capture trace
                    if (channel == null || !p.TryGetValue("Capture", out value) || value.Length == 0)
                        return missing;
                    return new Reply();
                default:
                    return new Reply { Error = ErrorInvalidCommand };
            }
        }

        /// <summary>
        /// Measurement names are looked up in the named group, else among the groups of the given
        /// type, else in any group (the delay requests name no type).
        /// </summary>
        private static Channel FindChannel(string name, Group group, int type)
        {
            var groups = group != null ? new List<Group> { group } : Groups.Where(g => g.Type == type).ToList();
            if (groups.Count == 0)
                groups = Groups;
            return groups.SelectMany(g => g.Channels).FirstOrDefault(c => c.Name == name);
        }

        private static string Status(Group group, Channel channel)
        {
            var isTransfer = group.Type == _xferType;
            var lines = new List<string> { "Group:" + group.Name, "Num:1", "Meas:" + channel.Name, "Type:" + (isTransfer ? "E_LIVE_XFER" : "E_LIVE_SPEC"),
                "FFT:1024", "Avg:" + channel.Average, "SR:48000" };
            if (isTransfer)
            {
                lines.Add("Delay:" + Number(channel.DelayMs));
                lines.Add("Track:False");
            }
            return Lines(lines.ToArray());
        }

        /// <summary>
        /// 1/3-octave bands from 20 Hz to 20 kHz. Values are rounded to hundredths, since the program
        /// refuses a reply holding a positive value below 1e-5.
        /// </summary>
        private static List<KeyValuePair<int, float[]>> Trace(Group group, Channel channel)
        {
            var frequencies = Enumerable.Range(-17, 31).Select(n => (float)Math.Round(1000 * Math.Pow(2, n / 3.0), 1)).ToArray();
            if (group.Type != _xferType)
            {
                var level = _generatorOn ? _generatorGain : NoiseFloor;
                return new List<KeyValuePair<int, float[]>>
                {
                    new KeyValuePair<int, float[]>(DataFreq, frequencies),
                    new KeyValuePair<int, float[]>(DataMag, frequencies.Select(f => level).ToArray()),
                };
            }
            var residualSeconds = (channel.ArrivalMs - channel.DelayMs) / 1000.0;
            var phase = frequencies.Select(f =>
            {
                var degrees = -360.0 * f * residualSeconds % 360.0;
                degrees = degrees > 180 ? degrees - 360 : degrees <= -180 ? degrees + 360 : degrees;
                return (float)Math.Round(degrees, 2);
            }).ToArray();
            return new List<KeyValuePair<int, float[]>>
            {
                new KeyValuePair<int, float[]>(DataFreq, frequencies),
                new KeyValuePair<int, float[]>(DataMag, frequencies.Select(f => 0f).ToArray()),
                new KeyValuePair<int, float[]>(DataPhase, phase),
                new KeyValuePair<int, float[]>(DataCoh, frequencies.Select(f => _generatorOn ? 1f : 0f).ToArray()),
            };
        }
    }
}
