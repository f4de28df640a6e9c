// Stand-in for the studio's game server: one leaderboard a competition, seeded with a few other players, its scores ranked into trophy bands.
using System;
using System.Collections.Generic;
using System.Globalization;
using SelnoRelClient.Leaderboards.Ranked;
using SelnoRelClient.Leaderboards.Standard;
using SelnoRelClient.UserAccount.Common;
using SelnoRelClient.Valteria.Leaderboard;

namespace SelnoRelClient.Server
{
    internal class LeaderboardService
    {
        const int kPopulateCount = 10;

        class Entry
        {
            public string Owner;
            public string DisplayName;
            public string NetworkUserId;
            public long Score;
            public long ExpiryMillis = long.MaxValue;
        }

        class Board
        {
            public readonly List<Entry> Entries = new List<Entry>();
            public readonly HashSet<string> Collected = new HashSet<string>();
            public int Populated;
        }

        readonly AccountService m_Accounts;
        readonly Dictionary<string, Board> m_Boards = new Dictionary<string, Board>();

        public LeaderboardService(AccountService accounts)
        {
            m_Accounts = accounts;
        }

        public GetLeaderboardResponse GetLeaderboard(string identifier, string competitionIdentifier)
        {
            Board board = GetBoard(competitionIdentifier);
            List<Entry> sorted = Sorted(board);
            double[] fractions = RankFractions;
            GetLeaderboardResponse response = new GetLeaderboardResponse();
            response.HasBeenCollected = board.Collected.Contains(identifier);
            response.Ranks = new LeaderboardRank[fractions.Length];
            int start = 0;
            for (int rank = 0; rank < response.Ranks.Length; rank++)
            {
                int end = BandEnd(fractions, rank, sorted.Count);
                LeaderboardRank leaderboardRank = new LeaderboardRank();
                leaderboardRank.RankIndex = rank + 1;
                if (end > start)
                {
                    leaderboardRank.RankBoundary = sorted[start].Score;
                    leaderboardRank.Entries = new LeaderboardEntry[end - start];
                    for (int i = start; i < end; i++)
                    {
                        leaderboardRank.Entries[i - start] = ToEntry(sorted[i], identifier);
                    }
                }
                response.Ranks[rank] = leaderboardRank;
                start = end;
            }
            return response;
        }

        /// <summary>Keeps the player's best score; the entry lasts expiry milliseconds from now.</summary>
        public AcknowledgeResponse SubmitScore(string identifier, string competitionIdentifier, long score, long expiry)
        {
            Board board = GetBoard(competitionIdentifier);
            Entry entry = board.Entries.Find(e => e.Owner == identifier);
            if (entry == null)
            {
                entry = new Entry { Owner = identifier, Score = score };
                board.Entries.Add(entry);
            }
            entry.Score = Math.Max(entry.Score, score);
            entry.ExpiryMillis = SelnoRelServer.UtcNowMillis + Math.Max(0L, expiry);
            return new AcknowledgeResponse();
        }

        /// <summary>Once a competition: the trophy band the player's score reached.</summary>
        public CollectRewardResponse CollectReward(string identifier, string competitionIdentifier)
        {
            Board board = GetBoard(competitionIdentifier);
            List<Entry> sorted = Sorted(board);
            int position = sorted.FindIndex(e => e.Owner == identifier);
            if (position < 0)
            {
                throw new ServerException(SelnoRelError.kRefused, "No score in " + competitionIdentifier + " to collect a reward for.");
            }
            if (!board.Collected.Add(identifier))
            {
                throw new ServerException(SelnoRelError.kRefused, "The reward for " + competitionIdentifier + " was already collected.");
            }
            double[] fractions = RankFractions;
            int rank = 0;
            while (position >= BandEnd(fractions, rank, sorted.Count))
            {
                rank++;
            }
            CollectRewardResponse response = new CollectRewardResponse();
            response.CompetitionIdentifier = competitionIdentifier;
            response.RankIndex = rank + 1;
            return response;
        }

        /// <summary>Which of the competitions hold a score of the player's whose reward is not collected yet.</summary>
        public CollectionQuickCheckResponse CollectionQuickCheck(string identifier, string[] competitionIdentifiers)
        {
            List<string> collectable = new List<string>();
            if (competitionIdentifiers != null)
            {
                foreach (string competitionIdentifier in competitionIdentifiers)
                {
                    Board board;
                    if (competitionIdentifier != null && m_Boards.TryGetValue(competitionIdentifier, out board)
                        && !board.Collected.Contains(identifier) && Sorted(board).Exists(e => e.Owner == identifier))
                    {
                        collectable.Add(competitionIdentifier);
                    }
                }
            }
            return new CollectionQuickCheckResponse { CollectableIdentifiers = collectable.ToArray() };
        }

        /// <summary>Adds ten made-up players with scores spread evenly from minScore to maxScore.</summary>
        public AcknowledgeResponse Populate(string competitionIdentifier, long minScore, long maxScore)
        {
            Board board = GetBoard(competitionIdentifier);
            if (maxScore < minScore)
            {
                throw new ServerException(SelnoRelError.kBadRequest, "The highest score is below the lowest.");
            }
            for (int i = 0; i < kPopulateCount; i++)
            {
                int number = ++board.Populated;
                board.Entries.Add(new Entry
                {
                    Owner = "populated-" + number,
                    DisplayName = string.Format(CultureInfo.InvariantCulture, "Player {0}", number),
                    NetworkUserId = string.Format(CultureInfo.InvariantCulture, "populated-{0}", number),
                    Score = minScore + (maxScore - minScore) * i / (kPopulateCount - 1),
                });
            }
            return new AcknowledgeResponse();
        }

        Board GetBoard(string competitionIdentifier)
        {
            if (string.IsNullOrEmpty(competitionIdentifier))
            {
                throw new ServerException(SelnoRelError.kBadRequest, "No competition named.");
            }
            Board board;
            if (!m_Boards.TryGetValue(competitionIdentifier, out board))
            {
                board = new Board();
                Seed(board, competitionIdentifier);
                m_Boards.Add(competitionIdentifier, board);
            }
            return board;
        }

        /// <summary>The other players a new board starts with: the names of data/server.json, scores falling from its top score by three tenths a place, each varied by the competition.</summary>
        static void Seed(Board board, string competitionIdentifier)
        {
            string[] names = ServerData.Setting<string[]>("LeaderboardSeedPlayers", new string[0]);
            long topScore = ServerData.Setting<long>("LeaderboardSeedTopScore", 10000L);
            uint hash = 2166136261;
            foreach (char c in competitionIdentifier)
            {
                hash = (hash ^ c) * 16777619;
            }
            double score = topScore;
            for (int i = 0; i < names.Length; i++)
            {
                hash = hash * 1664525 + 1013904223;
                double variation = 0.9 + 0.2 * (hash >> 8) / (double)(1 << 24);
                board.Entries.Add(new Entry
                {
                    Owner = "seed-" + i,
                    DisplayName = names[i],
                    NetworkUserId = string.Format(CultureInfo.InvariantCulture, "seed-{0}-{1:x8}", i, hash),
                    Score = (long)Math.Round(score * variation),
                });
                score *= 0.7;
            }
        }

        /// <summary>The live entries, best first; expired ones are dropped.</summary>
        static List<Entry> Sorted(Board board)
        {
            long now = SelnoRelServer.UtcNowMillis;
            board.Entries.RemoveAll(e => e.ExpiryMillis <= now);
            List<Entry> sorted = new List<Entry>(board.Entries);
            sorted.Sort((a, b) => b.Score.CompareTo(a.Score));
            return sorted;
        }

        /// <summary>data/server.json's LeaderboardRanks: the share of the board down to the end of each band, the last 1.</summary>
        static double[] RankFractions
        {
            get { return ServerData.Setting<double[]>("LeaderboardRanks", new double[] { 1.0 }); }
        }

        static int BandEnd(double[] fractions, int rank, int count)
        {
            if (rank >= fractions.Length - 1)
            {
                return count;
            }
            return Math.Min(count, (int)Math.Ceiling(count * fractions[rank]));
        }

        LeaderboardEntry ToEntry(Entry entry, string identifier)
        {
            BasicSocialUserInformation user = new BasicSocialUserInformation();
            if (entry.DisplayName != null)
            {
                user.DisplayName = entry.DisplayName;
                user.NetworkUserId = entry.NetworkUserId;
            }
            else
            {
                AccountService.Account account = m_Accounts.Find(entry.Owner);
                if (account != null && account.FacebookUserId != null)
                {
                    user.DisplayName = account.DisplayName;
                    user.NetworkUserId = account.FacebookUserId;
                }
            }
            LeaderboardEntry leaderboardEntry = new LeaderboardEntry();
            leaderboardEntry.User = user;
            leaderboardEntry.Score = entry.Score;
            leaderboardEntry.IsMe = entry.Owner == identifier;
            return leaderboardEntry;
        }
    }
}
