/*
 * Defines JSON-mapped data for live tournaments and a serializable snapshot that copies a
 * tournament's state out and writes it back later. LiveTournaments wraps a list of
 * LiveTournamentData, and each entry holds tournament settings, the ranked users and the current
 * user. LiveTournamentSuspendSnapshot.TakeSnapshot copies a tournament and its users into snapshot
 * objects. ApplyOn later writes those values back into existing LiveTournamentData and
 * LiveTournamentUser objects in place. TakeWaitForNextSnapshot creates a flag-only snapshot that
 * carries no tournament values.
 */
using System.Collections.Generic;
using cyreno.Unity.Infrastructure.Serialization.Json;

namespace Assets.Scripts.JsonDataObjects
{
    [JsonDataContract]
    public class LiveTournaments
    {
        [JsonDataMember(Name = "Tournaments")] public List<LiveTournamentData> Tournaments { get; set; }
    }

    [JsonDataContract]
    public class LiveTournamentData : System.IComparable<LiveTournamentData>
    {
        // Ranking data:
        [JsonDataMember(Name = "Id")] public string Id { get; set; }

        [JsonDataMember(Name = "Rank")] public int Rank { get; set; }

        [JsonDataMember(Name = "BetMin")] public int BetMin { get; set; }

        [JsonDataMember(Name = "BetMax")] public int BetMax { get; set; }

        [JsonDataMember(Name = "Prize")] public long Prize { get; set; }

        [JsonDataMember(Name = "Duration")] public long Duration { get; set; }

        [JsonDataMember(Name = "StartTime")] public System.DateTime StartTime { get; set; }

        // User data:
        [JsonDataMember(Name = "Users")] public LiveTournamentUser[] Users { get; set; }

        [JsonDataMember(Name = "CurrentUser")] public LiveTournamentUser CurrentUser { get; set; }

        /// <summary>
        /// Excluded from JSON mapping, so it is neither read from nor written to the payload.
        /// </summary>
        [JsonDataMemberIgnore] public bool IsComplete { get; set; }

        /// <summary>
        /// Checks CurrentUser before Users and returns the first user whose Position matches, or
        /// null if none does. For example, when CurrentUser.Position is 3 and Users also holds a
        /// user at 3, the CurrentUser object is returned. Both CurrentUser and Users must be
        /// non-null.
        /// </summary>
        public LiveTournamentUser GetUserByPosition(int position)
        {
            if (CurrentUser.Position == position)
            {
                return CurrentUser;
            }
            foreach (var user in Users)
            {
                if (user.Position == position)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares other against this rather than this against other, so higher ranks sort first.
        /// With this.Rank 5 and other.Rank 2, 2.CompareTo(5) is negative, so this sorts ahead.
        /// </summary>
        public int CompareTo(LiveTournamentData other)
        {
            return other.Rank.CompareTo(Rank);
        }
    }

    [JsonDataContract]
    public class LiveTournamentSuspendSnapshot
    {
        /// <summary>
        /// Only the flag is set; Id, Users, CurrentUser and the other members keep their defaults,
        /// so Users stays null.
        /// </summary>
        public static LiveTournamentSuspendSnapshot TakeWaitForNextSnapshot()
        {
            return new LiveTournamentSuspendSnapshot()
            {
                IsWaitForNextSnapshot = true,
            };
        }

        /// <summary>
        /// StartTime comes from the tournamentStartTime argument rather than data.StartTime, and
        /// SuspendedAtTime is left at its default.
        /// </summary>
        public static LiveTournamentSuspendSnapshot TakeSnapshot(LiveTournamentData data, System.DateTime tournamentStartTime)
        {
            return new LiveTournamentSuspendSnapshot()
            {
                Id = data.Id,
                Rank = data.Rank,
                Prize = data.Prize,
                Duration = data.Duration,
                StartTime = tournamentStartTime,
                Users = System.Array.ConvertAll(data.Users, LiveTournamentUserSnapshot.TakeSnapshot),
                CurrentUser = LiveTournamentUserSnapshot.TakeSnapshot(data.CurrentUser),
                IsWaitForNextSnapshot = false,
            };
        }

        /// <summary>
        /// Writes the snapshot into liveData by mutating its existing user objects rather than
        /// replacing them. BetMin, BetMax and IsComplete keep their current values.
        /// </summary>
        public void ApplyOn(LiveTournamentData liveData)
        {
            liveData.Id = Id;
            liveData.Rank = Rank;
            liveData.Prize = Prize;
            liveData.Duration = Duration;
            liveData.StartTime = StartTime;
            // Pairs users by index up to the shorter array. With 10 live users and 8 snapshot
            // users, the first 8 are overwritten and the last 2 are left unchanged.
            for (var i = 0; i < liveData.Users.Length; i++)
            {
                // Throws if Users is null, which is the case for snapshots made by
                // TakeWaitForNextSnapshot.
                if (Users.Length > i)
                {
                    LiveTournamentUser userData = liveData.Users[i];
                    LiveTournamentUserSnapshot userState = Users[i];
                    ApplyUserStateToUserData(userState, userData);
                }
                else
                {
                    break;
                }
            }
            // CurrentUser is applied separately from the Users loop, and both it and
            // liveData.CurrentUser must be non-null.
            ApplyUserStateToUserData(CurrentUser, liveData.CurrentUser);
        }

        /// <summary>
        /// Copies all seven user fields onto the target object in place.
        /// </summary>
        void ApplyUserStateToUserData(LiveTournamentUserSnapshot fromState, LiveTournamentUser toData)
        {
            toData.Id = fromState.Id;
            toData.Name = fromState.Name;
            toData.Position = fromState.Position;
            toData.Points = fromState.Points;
            toData.Wins = fromState.Wins;
            toData.Balance = fromState.Balance;
            toData.SpinInterval = fromState.SpinInterval;
        }

        // Tournament: snapshot
        [JsonDataMember(Name = "Id")] public string Id { get; set; }

        [JsonDataMember(Name = "Rank")] public int Rank { get; set; }

        [JsonDataMember(Name = "Prize")] public long Prize { get; set; }

        [JsonDataMember(Name = "Duration")] public long Duration { get; set; }

        [JsonDataMember(Name = "StartTime")] public System.DateTime StartTime { get; set; }

        /// <summary>
        /// Neither factory assigns this, so it stays default(DateTime) unless it is set after
        /// creation.
        /// </summary>
        [JsonDataMember(Name = "SuspendedAtTime")] public System.DateTime SuspendedAtTime { get; set; }

        [JsonDataMember(Name = "Users")] public LiveTournamentUserSnapshot[] Users { get; set; }

        [JsonDataMember(Name = "CurrentUser")] public LiveTournamentUserSnapshot CurrentUser { get; set; }

        /// <summary>
        /// TakeWaitForNextSnapshot sets this to true and TakeSnapshot sets it to false; ApplyOn
        /// does not check it.
        /// </summary>
        [JsonDataMember(Name = "IsWaitForNextSnapshot")] public bool IsWaitForNextSnapshot { get; set; }
    }

    [JsonDataContract]
    public class LiveTournamentUserSnapshot
    {
        /// <summary>
        /// Copies the same seven fields that ApplyUserStateToUserData writes back, so a snapshot
        /// and apply round trip restores each of them.
        /// </summary>
        public static LiveTournamentUserSnapshot TakeSnapshot(LiveTournamentUser data)
        {
            return new LiveTournamentUserSnapshot()
            {
                Id = data.Id,
                Name = data.Name,
                Position = data.Position,
                Points = data.Points,
                Wins = data.Wins,
                Balance = data.Balance,
                SpinInterval = data.SpinInterval,
            };
        }

        [JsonDataMember(Name = "Id")] public string Id { get; set; }

        [JsonDataMember(Name = "Name")] public string Name { get; set; }

        [JsonDataMember(Name = "Position")] public int Position { get; set; }

        [JsonDataMember(Name = "Points")] public long Points { get; set; }

        [JsonDataMember(Name = "Wins")] public int Wins { get; set; }

        [JsonDataMember(Name = "Balance")] public double Balance { get; set; }

        [JsonDataMember(Name = "SpinInterval")] public double SpinInterval { get; set; }
    }
}
