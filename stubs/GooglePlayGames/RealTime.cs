// Stand-in for Google Play Games real-time multiplayer (GooglePlayGames.BasicApi.Multiplayer): a room connects the local player with the peers RealTimeStandIn is given (one silent peer by default), passes their messages to the listener and records what is sent; listener calls run synchronously inside the call that causes them.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener);
        void ShowWaitingRoomUI();
        void AcceptFromInbox(RealTimeMultiplayerListener listener);
        void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
        void SendMessageToAll(bool reliable, byte[] data);
        void SendMessage(bool reliable, string participantId, byte[] data);
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
        Participant GetParticipant(string participantId);
        void LeaveRoom();
        bool IsRoomConnected();
    }

    public class Player : PlayGamesUserProfile
    {
        public Player(string displayName, string playerId) { userName = displayName; id = playerId; }
    }

    public class Participant : IComparable<Participant>
    {
        public Participant(string displayName, string participantId)
        {
            DisplayName = displayName; ParticipantId = participantId; Player = new Player(displayName, "player_" + participantId);
        }
        public string DisplayName { get; private set; }
        public string ParticipantId { get; private set; }
        public Player Player { get; private set; }
        public bool IsConnectedToRoom { get { return RealTimeStandIn.IsConnected(ParticipantId); } }
        public int CompareTo(Participant other) { return string.CompareOrdinal(ParticipantId, other.ParticipantId); }
        public override string ToString() { return "[Participant: '" + DisplayName + "' (id " + ParticipantId + ")]"; }
    }

    public class Invitation
    {
        public enum InvType { RealTime, TurnBased }
        internal Invitation(string invitationId, Participant inviter, int variant) { InvitationId = invitationId; Inviter = inviter; Variant = variant; }
        public InvType InvitationType { get { return InvType.RealTime; } }
        public string InvitationId { get; private set; }
        public Participant Inviter { get; private set; }
        public int Variant { get; private set; }
    }
}

namespace GooglePlayGames
{
    // Test hooks and records of the stand-in room (not part of the SDK).
    public static class RealTimeStandIn
    {
        public class SentMessage { public bool Reliable; public string To; public byte[] Data; }

        public const string DefaultPeerId = "p_standin", DefaultPeerName = "Stand-in Peer";
        public static string SelfId = "p_self";
        // Peers that join every room (and the current one when added during it); when none are given a room gets the silent default peer.
        public static readonly List<Participant> Peers = new List<Participant>();
        public static readonly List<Invitation> Invitations = new List<Invitation>();
        public static readonly List<SentMessage> Sent = new List<SentMessage>();
        public static readonly List<string> Calls = new List<string>();
        public static RealTimeMultiplayerListener Listener { get; private set; }
        public static bool InRoom { get; private set; }

        static readonly List<Participant> connected = new List<Participant>();
        static Participant self;
        static int invitationCount;
        internal static readonly IRealTimeMultiplayerClient Client = new RealTimeClient();

        public static void AddPeer(string participantId, string displayName)
        {
            var p = new Participant(displayName, participantId);
            Peers.RemoveAll(x => x.ParticipantId == participantId);
            Peers.Add(p);
            if (InRoom && !IsConnected(participantId))
            {
                connected.Add(p);
                Listener.OnPeersConnected(new[] { participantId });
            }
        }

        public static void RemovePeer(string participantId)
        {
            Peers.RemoveAll(x => x.ParticipantId == participantId);
            if (InRoom && connected.RemoveAll(x => x.ParticipantId == participantId) > 0)
                Listener.OnPeersDisconnected(new[] { participantId });
        }

        // A message from a connected peer, handed to the room's listener as the SDK would.
        public static void Deliver(string fromId, byte[] data, bool reliable = true)
        {
            if (!InRoom || !IsConnected(fromId) || fromId == SelfId) { Debug.LogWarning("RealTimeStandIn: no connected peer " + fromId); return; }
            Listener.OnRealTimeMessageReceived(reliable, fromId, data);
        }

        // An invitation from another player: handed to the configured invitation delegate and kept for the inbox.
        public static Invitation Invite(string inviterId, string inviterName)
        {
            var inv = new Invitation("inv_" + (++invitationCount), new Participant(inviterName, inviterId), 1);
            Invitations.Add(inv);
            PlayGamesPlatform.configuration.InvitationDelegate?.Invoke(inv, false);
            return inv;
        }

        public static void Reset()
        {
            InRoom = false; Listener = null; self = null; SelfId = "p_self"; invitationCount = 0;
            connected.Clear(); Peers.Clear(); Invitations.Clear(); Sent.Clear(); Calls.Clear();
        }

        internal static bool IsConnected(string participantId)
        {
            return InRoom && (participantId == SelfId || connected.Any(p => p.ParticipantId == participantId));
        }

        /// <summary>
        /// Unlike the SDK, which matches players over the network and reports setup progress
        /// several times before connecting, this stub connects inside the calling method: one
        /// OnRoomSetupProgress(20) then OnRoomConnected(true), with the inviter and
        /// RealTimeStandIn.Peers, or else the silent default peer.
        /// </summary>
        static void OpenRoom(RealTimeMultiplayerListener listener, Participant inviter)
        {
            if (InRoom) { Debug.LogWarning("RealTimeStandIn: already in a room"); listener.OnRoomConnected(false); return; }
            Listener = listener;
            connected.Clear();
            if (inviter != null) connected.Add(inviter);
            connected.AddRange(Peers.Where(p => inviter == null || p.ParticipantId != inviter.ParticipantId));
            if (connected.Count == 0) connected.Add(new Participant(DefaultPeerName, DefaultPeerId));
            self = new Participant(PlayGamesStandIn.LocalUserName, SelfId);
            listener.OnRoomSetupProgress(20f);
            InRoom = true;
            listener.OnRoomConnected(true);
        }

        class RealTimeClient : IRealTimeMultiplayerClient
        {
            public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
            {
                Calls.Add("CreateQuickGame " + minOpponents + " " + maxOpponents + " " + variant);
                OpenRoom(listener, null);
            }
            /// <summary>
            /// No invitation screen is shown, unlike the SDK: a room opens at once as in
            /// CreateQuickGame, and the opponent counts and variant are only recorded.
            /// </summary>
            public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener)
            {
                Calls.Add("CreateWithInvitationScreen " + minOpponents + " " + maxOppponents + " " + variant);
                OpenRoom(listener, null);
            }
            /// <summary>
            /// Shows nothing in this stub; only the call is recorded.
            /// </summary>
            public void ShowWaitingRoomUI() { Calls.Add("ShowWaitingRoomUI"); }
            /// <summary>
            /// Unlike the SDK, no inbox UI is shown: the oldest kept invitation is accepted, or
            /// OnRoomConnected(false) is raised when none is kept.
            /// </summary>
            public void AcceptFromInbox(RealTimeMultiplayerListener listener)
            {
                Calls.Add("AcceptFromInbox");
                if (Invitations.Count == 0) { listener.OnRoomConnected(false); return; }
                Accept(Invitations[0], listener);
            }
            public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
            {
                Calls.Add("AcceptInvitation " + invitationId);
                var inv = Invitations.FirstOrDefault(i => i.InvitationId == invitationId);
                if (inv == null) { listener.OnRoomConnected(false); return; }
                Accept(inv, listener);
            }
            static void Accept(Invitation inv, RealTimeMultiplayerListener listener)
            {
                Invitations.Remove(inv);
                OpenRoom(listener, inv.Inviter);
            }
            /// <summary>
            /// Messages are only recorded in RealTimeStandIn.Sent and reach no peer, whatever the
            /// reliable flag, unlike the SDK, which sends them to the room's participants.
            /// </summary>
            public void SendMessageToAll(bool reliable, byte[] data)
            {
                if (InRoom) Sent.Add(new SentMessage { Reliable = reliable, To = null, Data = (byte[])data.Clone() });
            }
            public void SendMessage(bool reliable, string participantId, byte[] data)
            {
                if (InRoom) Sent.Add(new SentMessage { Reliable = reliable, To = participantId, Data = (byte[])data.Clone() });
            }
            public List<Participant> GetConnectedParticipants()
            {
                var all = InRoom ? connected.Concat(new[] { self }).ToList() : new List<Participant>();
                all.Sort();
                return all;
            }
            public Participant GetSelf() { return InRoom ? self : null; }
            public Participant GetParticipant(string participantId) { return GetConnectedParticipants().FirstOrDefault(p => p.ParticipantId == participantId); }
            public void LeaveRoom()
            {
                Calls.Add("LeaveRoom");
                if (Listener == null) return;
                var listener = Listener;
                InRoom = false; Listener = null; connected.Clear();
                listener.OnLeftRoom();
            }
            public bool IsRoomConnected() { return InRoom; }
        }
    }
}
