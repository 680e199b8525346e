/*
 * Builds a locally simulated tournament of bot players followed by the current user. It reads the
 * tournament tuning lists from GameProperties and the machine list from MachinesManager. Each bot
 * gets a random machine, a face sprite taken in turn from a random start, a rank-based balance and
 * a random spin interval. Every participant adds the rank's contribution to the prize.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Infra;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public static class TournamentsHelper
	{
        public static LiveTournamentData GenerateNewTournament(int amountOfUsers, long duration, int minBet, int maxBet, int rank, Sprite[] facesSprites)
        {
            // rank indexes both tuning lists, so it must be within their bounds. facesSprites and
            // the machine list must be non-empty, or the indexing throws.
            TournamentData tournamentData = GenericSingleton<GameProperties>.Instance.GameData.Tournament;
            IList<MachineData> machinesList = GenericSingleton<MachinesManager>.Instance.Machines;

            var newTournament = new LiveTournamentData();
            newTournament.Duration = duration;
            newTournament.Rank = rank;

            // Faces are assigned in sequence from a random start and wrap to index 0. With 3
            // sprites and a start of 1, the bots get 1, 2, 0, 1, 2, 0.
            int spriteIndex = UnityEngine.Random.Range(0, facesSprites.Length);
            int iterator = 0;
            newTournament.BetMin = minBet;
            newTournament.BetMax = maxBet;

            List<LiveTournamentUser> usersList = new List<LiveTournamentUser>();

            for (int i = 0; i < amountOfUsers; i++)
            {
                int machineTypeIndex = UnityEngine.Random.Range(0, machinesList.Count);
                MachineData machine = machinesList[machineTypeIndex];

                int currentSpriteIndex = spriteIndex + iterator;
                iterator++;
                if (currentSpriteIndex >= facesSprites.Length)
                {
                    currentSpriteIndex = 0;
                    spriteIndex = 0;
                    iterator = 1;
                }

                // Bots take positions 1 to amountOfUsers. The current user is placed after them.
                LiveTournamentUser newBot = new LiveTournamentUser
                {
                    Balance = tournamentData.TournamentBotsBalanceList[rank],
                    Id = "InitialFakeUser" + i,
                    Name = "InitialFakeUser" + i,
                    Points = 0,
                    Position = i + 1,
                    Wins = 0,
                    SpinInterval = UnityEngine.Random.Range(0f, tournamentData.TournamentLargestMinSpinInterval),
                    Picture = facesSprites[currentSpriteIndex],
                    Machine = machine,
                    LastBetTime = Helpers.GetCurrentTime()
                };
                usersList.Add(newBot);
                newTournament.Prize += tournamentData.TournamentPrizepoolContributionList[rank];
            }

            newTournament.Users = usersList.ToArray();

            newTournament.CurrentUser = new LiveTournamentUser()
            {
                Balance = 0.0,
                Id = UserDataManager.Instance.User.Uid,
                Name = "You",
                Points = 0,
                Position = amountOfUsers + 1,
                Wins = 0,
                Picture = UserDataManager.Instance.UserProfilePicture
            };
            // The user's share brings the prize to (amountOfUsers + 1) times the contribution. For
            // example, 4 bots with a contribution of 100 give 500.
            newTournament.Prize += tournamentData.TournamentPrizepoolContributionList[rank];
            newTournament.StartTime = Helpers.GetCurrentTime();
            newTournament.Duration = duration;
            newTournament.Id = Helpers.RandomString(6);

            return newTournament;
        }
    }
}
