using System.Collections.Generic;
using Net;

namespace Bean
{
	/// <summary>
	/// A tournament as the tournament services answer it: "_i" and the state code "st" in the
	/// record, its users as "actusr" items and its matches as "toma" items.
	/// </summary>
	public class Tournament
	{
		private readonly List<ActiveUser> _users = new List<ActiveUser>();
		private readonly List<TournamentMatch> _matches = new List<TournamentMatch>();

		public Tournament(SharedObject resSO, BasicTournamentType type)
		{
			Type = type;
			Id = resSO.ObjectVar.getString("_i");
			State = TournamentState.ValueOf(resSO.ObjectVar.getString("st"));
			// Users first, since every match seats its users from the whole list.
			foreach (ObjectVar item in resSO.Items)
			{
				if (ActiveUser.ACTIVE_USER_TYPE.Equals(item.getString("_t")))
					_users.Add(new ActiveUser(item));
			}
			foreach (ObjectVar item in resSO.Items)
			{
				if (TournamentMatch.TOURNAMENT_MATCH_TYPE.Equals(item.getString("_t")))
					_matches.Add(new TournamentMatch(_users, item));
			}
		}

		public string Id { get; private set; }

		public BasicTournamentType Type { get; private set; }

		public TournamentState State { get; private set; }

		public List<TournamentMatch> Matches { get { return _matches; } }

		public IEnumerable<ActiveUser> Users { get { return _users; } }

		/// <summary>
		/// The highest-tier match the user is seated in, or null.
		/// </summary>
		public TournamentMatch GetLastTournamentMatchFor(UserData user)
		{
			return GetLastMatchFor(user, false);
		}

		/// <summary>
		/// The highest-tier match the user is seated in that has a winner, or null.
		/// </summary>
		public TournamentMatch GetLastTournamentFinishedMatchFor(UserData user)
		{
			return GetLastMatchFor(user, true);
		}

		private TournamentMatch GetLastMatchFor(UserData user, bool finishedOnly)
		{
			TournamentMatch last = null;
			foreach (TournamentMatch match in _matches)
			{
				if (!match.Results.ContainsKey(user.Id) || (finishedOnly && !match.HasWinner()))
					continue;
				if (last == null || match.Tier >= last.Tier)
					last = match;
			}
			return last;
		}

		public bool HasWinner()
		{
			return State.isFinished();
		}
	}
}
