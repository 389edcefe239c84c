// Stand-in for the game server: accounts, signing in, the character list, creating and choosing a
// character, who is online (OnServerStatus) and leaving the game.
using System;
using System.Linq;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using NetworkShared.Packets.ServerClient;

namespace Renredor.GameServer
{
    public partial class Server
    {
        private static bool SameText(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private void CreateAccount(Session s, Net_CreateAccountRequest p)
        {
            string name = (p.Name ?? "").Trim();
            string email = (p.Email ?? "").Trim();
            string refusal = name.Length == 0 || email.Length == 0 || string.IsNullOrEmpty(p.Password) ? "Name, email and password are all needed."
                : _world.Accounts.Any(a => SameText(a.Username, name)) ? $"The name {name} is already taken."
                : _world.Accounts.Any(a => SameText(a.Email, email)) ? $"The email {email} is already registered."
                : null;
            if (refusal != null)
            {
                Send(s.Peer, new Net_OnCreateAccount { PlayerId = "", Success = false, Message = refusal });
                return;
            }

            var account = new Account { Id = _world.NextId("acc"), Username = name, Email = email, Password = p.Password };
            _world.Accounts.Add(account);
            SignIn(s, account);
            Send(s.Peer, new Net_OnCreateAccount { PlayerId = account.Id, Success = true, Message = "Account created." });
        }

        /// <summary>
        /// The username or the email, either case, with the exact password.
        /// </summary>
        private void Authenticate(Session s, Net_AuthRequest p)
        {
            string login = (p.Username ?? "").Trim();
            Account account = _world.Accounts.FirstOrDefault(a => SameText(a.Username, login) || SameText(a.Email, login));
            if (account == null || account.Password != p.Password)
            {
                Send(s.Peer, new Net_OnAuthFail { Success = false, Message = "Wrong username or password." });
                return;
            }
            SignIn(s, account);
            Send(s.Peer, new Net_OnAuth { PlayerId = account.Id });
        }

        private void SignIn(Session s, Account account)
        {
            LeaveGame(s);
            s.AccountId = account.Id;
            Log($"{account.Username} ({account.Id}) signed in.");
        }

        /// <summary>
        /// The characters of the request's account, or of the peer's own account when the request
        /// names none that exists.
        /// </summary>
        private void ListCharacters(Session s, Net_CharacterListRequest p)
        {
            string accountId = _world.FindAccount(p.AccountId) != null ? p.AccountId : s.AccountId;
            var list = _world.Characters
                .Where(c => accountId != null && c.AccountId == accountId)
                .Select(c => new CharacterNetDto { Id = c.Id, Name = c.Name, Gender = c.Gender, IsOnline = c.IsOnline })
                .ToArray();
            Send(s.Peer, new Net_OnCharacterList { CharacterList = list });
        }

        private void CreateCharacter(Session s, Net_CreateCharacterRequest p)
        {
            string name = (p.Username ?? "").Trim();
            string gender = SameText(p.Gender, "Male") ? "Male" : SameText(p.Gender, "Female") ? "Female" : null;
            string refusal = s.AccountId == null ? "Sign in before creating a character."
                : name.Length == 0 ? "The name can not be empty."
                : gender == null ? "The gender must be Male or Female."
                : _world.Characters.Any(c => SameText(c.Name, name)) ? $"The name {name} is already taken."
                : null;
            if (refusal != null)
            {
                Send(s.Peer, new Net_OnCreateCharacter { PlayerId = "", Success = false, Message = refusal });
                return;
            }

            CharacterState character = _world.CreateCharacter(s.AccountId, name, gender);
            Log($"Character {name} ({character.Id}) created for {s.AccountId}.");
            Send(s.Peer, new Net_OnCreateCharacter { PlayerId = character.Id, Success = true, Message = "Character created." });
        }

        private void SelectCharacter(Session s, Net_CharacterSelectionRequest p)
        {
            CharacterState character = _world.FindCharacter(p.CharacterId);
            string refusal = s.AccountId == null ? "Sign in before choosing a character."
                : character == null ? "There is no such character."
                : character.AccountId != s.AccountId ? "That character belongs to another account."
                : character.IsOnline && s.Character != character ? "That character is already in the game."
                : null;
            if (refusal != null)
            {
                Send(s.Peer, new Net_OnCharacterSelection { CharacterId = p.CharacterId ?? "", Success = false, Message = refusal });
                return;
            }

            if (s.Character != character)
            {
                LeaveGame(s);
            }
            character.IsOnline = true;
            s.Character = character;
            Log($"{character.Name} ({character.Id}) entered the game.");
            Send(s.Peer, new Net_OnCharacterSelection { CharacterId = character.Id, Success = true, Message = "" });
            BroadcastServerStatus();
        }

        /// <summary>
        /// Takes the peer's character out of the game and tells everyone still in it.
        /// </summary>
        private void LeaveGame(Session s)
        {
            if (s.Character == null)
            {
                return;
            }
            s.Character.IsOnline = false;
            Log($"{s.Character.Name} ({s.Character.Id}) left the game.");
            s.Character = null;
            BroadcastServerStatus();
        }

        /// <summary>
        /// Every character, those in the game first and each with IsOnline; PlayersCount is how many
        /// are in the game. PlayersManager shows the online ones and removes the rest.
        /// </summary>
        private Net_OnServerStatus ServerStatus()
        {
            var players = _world.Characters
                .OrderByDescending(c => c.IsOnline)
                .ThenByDescending(c => c.Experience.Level)
                .ThenByDescending(c => c.Experience.TotalExperience)
                .Select(c => _world.ToDto(c))
                .ToArray();
            return new Net_OnServerStatus { PlayersCount = (ushort)players.Count(x => x.IsOnline), TopPlayers = players };
        }

        private void BroadcastServerStatus()
        {
            SendToPlayers(ServerStatus());
        }

        /// <summary>
        /// The status, then, for a peer in the game, the scene its character is in (the client
        /// only logs that one).
        /// </summary>
        private void SendServerStatus(Session s)
        {
            Send(s.Peer, ServerStatus());
            if (s.Character != null)
            {
                Send(s.Peer, new Net_OnSceneChange { SceneName = s.Character.Scene });
            }
        }
    }
}
