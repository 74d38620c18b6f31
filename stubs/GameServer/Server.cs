// Stand-in for the game server that ServerMode.RemoteServer and the online session talk to. It
// answers each request with the reply the client's handlers read, under the ids they register:
// plain results (Success, echoes of the request, empty data), no game rules. It keeps the last
// cloud package uploaded, with each later diff applied, to hand it back on a download. Tests run
// it in-process and steer it with Failing (answer these requests with a failure) and Unanswered
// (do not answer them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JsonDiffPatchDotNet;
using Lidgren.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly List<KeyValuePair<string, string>> received = new List<KeyValuePair<string, string>>();
        readonly object answering = new object();
        string cloudPackage = "null";
        int logins;

        /// <summary>Names of the requests answered with a failure result (1, the first failure of each result enum).</summary>
        public readonly HashSet<string> Failing = new HashSet<string>();

        /// <summary>Names of the requests read and left without a reply.</summary>
        public readonly HashSet<string> Unanswered = new HashSet<string>();

        /// <summary>Prints every request, for a run of its own.</summary>
        public bool Verbose;

        public Server(string address, int port)
        {
            listener = new TcpListener(IPAddress.Parse(address), port);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            DropClients();
        }

        /// <summary>Closes every connection, as a server restart or a network loss does.</summary>
        public void DropClients()
        {
            lock (clients)
            {
                foreach (var client in clients) client.Close();
                clients.Clear();
            }
        }

        /// <summary>The argument (JSON or text; null when the request has none) of each request of that name received so far.</summary>
        public string[] Received(string name)
        {
            lock (received) return received.Where(r => r.Key == name).Select(r => r.Value).ToArray();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener stopped.
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new BinaryReader(stream);
                while (true)
                {
                    var frame = reader.ReadBytes(reader.ReadInt32());
                    // MessageCodec's trailer: the checksum of the bytes before it.
                    int length = frame.Length - 4;
                    if (length < 2 || BitConverter.ToUInt32(frame, length) != Checksum(frame, length))
                    {
                        Console.WriteLine("GameServer: dropped a message whose checksum does not match");
                        continue;
                    }
                    var request = new NetBuffer();
                    request.Write(frame);
                    NetBuffer reply;
                    lock (answering) reply = Answer(request.ReadUInt16(), request);
                    if (reply == null) continue;
                    var bytes = new byte[4 + reply.LengthBytes];
                    BitConverter.GetBytes(reply.LengthBytes).CopyTo(bytes, 0);
                    Buffer.BlockCopy(reply.Data, 0, bytes, 4, reply.LengthBytes);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                // The client left or was dropped.
            }
            client.Close();
        }

        /// <summary>FNV-1a, as MessageCodec computes it.</summary>
        static uint Checksum(byte[] data, int length)
        {
            uint hash = 2166136261;
            for (int i = 0; i < length; i++) hash = (hash ^ data[i]) * 16777619;
            return hash;
        }

        string name;

        /// <summary>Records the request; false when it is to be left unanswered.</summary>
        bool Take(string requestName, string argument)
        {
            name = requestName;
            lock (received) received.Add(new KeyValuePair<string, string>(requestName, argument));
            if (Verbose) Console.WriteLine("GameServer: {0} {1}", requestName, argument);
            return !Unanswered.Contains(requestName);
        }

        int Result()
        {
            return Failing.Contains(name) ? 1 : 0;
        }

        /// <summary>
        /// The package with each document's diff applied, as the game patches its own copy (lines
        /// ending in "\n"), and the document's new version and hash kept.
        /// </summary>
        static string Apply(string package, string patches)
        {
            var held = JObject.Parse(package);
            foreach (var change in JObject.Parse(patches).Properties())
            {
                var document = held[change.Name];
                var patch = change.Value;
                if (patch.Value<string>("diff") != null)
                {
                    document["data"] = new JsonDiffPatch().Patch(document.Value<string>("data"), patch.Value<string>("diff")).Replace("\r\n", "\n");
                    document["hash"] = patch["hash"];
                }
                document["docVersion"] = patch["targetDocVersion"];
            }
            return held.ToString(Formatting.None);
        }

        static NetBuffer Reply(ushort id)
        {
            var reply = new NetBuffer();
            reply.Write(id);
            return reply;
        }

        NetBuffer Answer(ushort id, NetBuffer q)
        {
            NetBuffer r;
            switch (id)
            {
                // ClientService's requests (ColorRoadOpcode), answered by NetMessageType.
                case 1: if (!Take("CreateAccount", q.ReadString())) return null; r = Reply(2); r.Write(Result()); r.Write(string.Empty); return r;
                case 2: if (!Take("LoginAccount", q.ReadString())) return null; r = Reply(3); r.Write(Result()); r.Write(string.Empty); return r;
                case 3: if (!Take("LogoutAccount", null)) return null; r = Reply(4); r.Write(Result()); return r;
                case 4: if (!Take("SetUsername", q.ReadString())) return null; r = Reply(5); r.Write(Result()); return r;
                case 5: if (!Take("SetIcon", q.ReadString())) return null; r = Reply(6); r.Write(Result()); return r;
                // The data pushes carry messages with nothing changed.
                case 6: if (!Take("GetPlayerData", null)) return null; r = Reply(7); r.Write(0); return r;
                case 7: if (!Take("GetInventoryData", null)) return null; r = Reply(8); for (int i = 0; i < 6; i++) r.Write(0); return r;
                case 8: if (!Take("GetStateData", null)) return null; r = Reply(9); r.Write(0); r.Write(0); return r;
                case 9: if (!Take("GameOverSettlement", q.ReadInt32().ToString())) return null; r = Reply(10); r.Write(Result()); return r;
                case 10: if (!Take("UnlockItems", q.ReadString())) return null; r = Reply(11); r.Write(Result()); return r;
                case 11: if (!Take("SelectPlayerAvatar", q.ReadString())) return null; r = Reply(12); r.Write(Result()); return r;
                case 12: { int count = q.ReadInt32(); if (!Take("ClaimNormalReward", count.ToString())) return null; r = Reply(13); r.Write(count); r.Write(Result()); return r; }
                case 13: { int state = q.ReadInt32(); if (!Take("SetTutorialState", state.ToString())) return null; r = Reply(14); r.Write(Result()); r.Write(state); return r; }
                case 14: if (!Take("GetTutorialState", null)) return null; r = Reply(15); r.Write(0); return r;
                case 15: { uint flag = q.ReadUInt32(); if (!Take("SetTutorialFlag", flag.ToString())) return null; r = Reply(16); r.Write(Result()); r.Write(flag); return r; }
                case 16: if (!Take("GetTutorialFlag", null)) return null; r = Reply(17); r.Write(0u); return r;
                case 17: { string flag = q.ReadString(); if (!Take("ChangePlayerFlag", flag)) return null; r = Reply(18); r.Write(Result()); r.Write(flag); return r; }
                case 18: { int progress = q.ReadInt32(); if (!Take("SoloGameOverSettlement", progress.ToString())) return null; r = Reply(19); r.Write(Result()); r.Write(progress); return r; }
                case 19: { int rank = q.ReadInt32(); if (!Take("BattleRoyaleStatistic", rank.ToString())) return null; r = Reply(20); r.Write(Result()); r.Write(rank); return r; }
                case 20: if (!Take("ClaimDailyReward", null)) return null; r = Reply(21); r.Write(Result()); r.Write("{\"Rewards\":[]}"); return r;
                case 21: if (!Take("ClaimTermlyReward", q.ReadString())) return null; r = Reply(22); r.Write(Result()); return r;
                case 22: if (!Take("RefreshTermlyState", null)) return null; r = Reply(23); r.Write("{}"); return r;
                // NetMessageType has no reply to this one.
                case 23: Take("RefreshDailyFirstGame", null); return null;
                case 24: if (!Take("RandomVirtualHead", null)) return null; r = Reply(24); r.Write(Result()); r.Write("{\"headIconsIndex\":[]}"); return r;

                // The online session's requests, each under the id of its reply in ClientNetworkService.
                case 60295:
                    if (!Take("Login", q.ReadString())) return null;
                    r = Reply(id); r.Write(Result()); r.Write("{\"loginToken\":\"token" + (++logins) + "\"}"); return r;
                case 46145: if (!Take("Logout", null)) return null; r = Reply(id); r.Write(Result()); return r;
                case 55608: if (!Take("Reconnect", q.ReadString())) return null; r = Reply(id); r.Write(Result()); return r;
                // Account and game state: messages with nothing changed; mailbox and social: no data.
                case 47000: if (!Take("GetAccountData", null)) return null; r = Reply(id); r.Write((byte)0); return r;
                case 29861: if (!Take("GetGameStateData", null)) return null; r = Reply(id); r.Write((byte)0); return r;
                case 18766: if (!Take("GetMailboxData", null)) return null; return Reply(id);
                case 18156: if (!Take("GetSocialData", null)) return null; return Reply(id);
                case 58754: if (!Take("GetPopup", null)) return null; r = Reply(id); r.Write("{}"); return r;
                case 1391: if (!Take("DownloadCloudDocument", null)) return null; r = Reply(id); r.Write(Result()); r.Write(cloudPackage); return r;
                case 50946:
                    {
                        string package = q.ReadString();
                        if (!Take("UploadCloudDocument", package)) return null;
                        if (Result() == 0) cloudPackage = package;
                        r = Reply(id); r.Write(Result()); return r;
                    }
                case 15988:
                    {
                        string patches = q.ReadString();
                        if (!Take("SyncCloudDocument", patches)) return null;
                        if (Result() == 0) cloudPackage = Apply(cloudPackage, patches);
                        r = Reply(id); r.Write(Result()); return r;
                    }
                default:
                    Console.WriteLine("GameServer: unknown request {0}", id);
                    return null;
            }
        }
    }
}
