/*
 * Drives the tournament summary screen by polling the server. Initialize first refreshes every
 * match and then requests tournament info. Each reply refreshes the matches that changed, caches
 * the tournament and reports the user's latest finished match once per tier. It then either starts
 * the user's next match, ends the tournament, or polls again after one second. Subclasses supply
 * the API, the timers and every screen reaction. The tournament and the last notified tier are
 * static, so they carry over between controller instances for the same ScreenType.
 */
using System;

namespace Bean
{
    public abstract class TournamentSummaryController<ScreenType> : DorviLor.ScreenController<ScreenType> where ScreenType : DorviLor.Section
    {
        /// <summary>
        /// Highest tier already reported as won or lost. The constructor resets it to 0 when a
        /// tournament with a different id arrives, so results are announced once per tournament.
        /// </summary>
        private static int _lastNotifiedTier = 0;
		private static Tournament _tournament;
		private UserData _user;
		
		public TournamentSummaryController(UserData user, Tournament tournament)
		{
            if (TournamentSummaryController<ScreenType>._tournament == null || TournamentSummaryController<ScreenType>._tournament.Id != tournament.Id)
				TournamentSummaryController<ScreenType>._lastNotifiedTier = 0;

			if (tournament == null)
				throw new Exception("El torneo no puede ser nulo.");
			
			this._user = user;
            TournamentSummaryController<ScreenType>._tournament = tournament;
		}
		
        public override void Initialize(DorviLor.Section screen)
        {
			base.Initialize(screen);

			// Passing null as the old tournament marks every match as changed, so each match is
			// drawn once.
			RefreshMatchesWithChanges(null, _tournament);
			GetTournamentInfo();
		}

		private void GetTournamentInfo()
		{
			this.GetTournamentAPI().GetCurrentTournamentInfoService(
												_tournament,
                                                this.GetTournamentResult);
		}
		
		private void GetTournamentResult(Tournament tournament)
		{
			// Compares against the previous reply before replacing it, so only matches that
			// changed are refreshed.
			RefreshMatchesWithChanges(_tournament, tournament);
			TournamentSummaryController<ScreenType>._tournament = tournament;

			TournamentMatch currentMatch = _tournament.GetLastTournamentFinishedMatchFor(_user);
            if(currentMatch != null)
            {
                UnityEngine.Debug.Log("[TN] Match.Tier " + currentMatch.Tier + " _lastNotifiedTier " + TournamentSummaryController<ScreenType>._lastNotifiedTier);
            }

			// The tier check lets each finished tier be announced once, and a win is also held
			// back while the client has reached its timeout.
			if(currentMatch != null &&
               currentMatch.Tier > TournamentSummaryController<ScreenType>._lastNotifiedTier)
            {
                if (currentMatch.UserWon(_user) && !this.HasClientReachedTimeout())
				{
                    UnityEngine.Debug.Log("[TN] User WON");
                    // Notificar match ganado
					UserHasWonMatch(tournament, currentMatch);
					TournamentSummaryController<ScreenType>._lastNotifiedTier = currentMatch.Tier;
				}
				else if(currentMatch.UserLost(_user))
				{
                    UnityEngine.Debug.Log("[TN] User LOST");
					UserHasLostMatch(tournament, currentMatch);
					TournamentSummaryController<ScreenType>._lastNotifiedTier = currentMatch.Tier;
					
					// A loss ends handling of this reply without scheduling another poll.
					return;
				}
			}
            
            TournamentMatch userMatch = _tournament.GetLastTournamentMatchFor(_user);

            // The match starts when allowed; otherwise the tournament ends if it has a winner, and
            // if not, another poll runs after one second.
            if (TournamentSummaryController<ScreenType>.UserCanStartMatch(tournament, userMatch, _user) && !this.HasClientReachedTimeout())
			{
                UnityEngine.Debug.Log("[TN] User CAN START Match");
                StartMatch(_tournament, userMatch, GetSecondsToWaitBeforeStart(userMatch.Tier));
			}
            else if (_tournament.HasWinner())
            {
                TournamentEnded(_tournament);
            }
            else
            {
                this.GetTimersManager().Wait(TimeSpan.FromMilliseconds(1000), this.GetTournamentInfo);
            }
		}
		
        public abstract Net.TournamentAPI GetTournamentAPI();
        public abstract Commons.TimersManager GetTimersManager();

		/// <summary>
		/// Este método logra que se realicen las llamadas de forma de una-sola-vez por cambio
		/// </summary>
		/// <param name="oldTournament">Tournament viejo, para saber si hubo cambio.</param>
		/// <param name="newTournament">Tournament nuevo, para saber si hubo cambio.</param>
		private void RefreshMatchesWithChanges(Tournament oldTournament, Tournament newTournament)
		{
			// Matches are paired by index, so the old list must be at least as long as the new one
			// and in the same order.
			for (int i = 0; i < newTournament.Matches.Count; i++)
			{
				if (oldTournament == null || oldTournament.Matches[i].HasChanges(newTournament.Matches[i]))
				{
                    UnityEngine.Debug.Log("[TN] Notificando match [" + newTournament.Matches[i] + "] con cambios");
					RefreshMatch(newTournament.Matches[i]);
				}
			}
		}

		public abstract void RefreshMatch(TournamentMatch match);
		
		/// <summary>
		/// Veo si el usuario actual puede empezar a jugar su match actual.
		/// </summary>
		private static bool UserCanStartMatch(Tournament tournament, TournamentMatch currentMatch, UserData user)
		{			
			// toma todos los matches del torneo
			TournamentMatch[] matches = tournament.Matches.ToArray();

			// veo si el match actual del usuario está lleno 
			foreach(TournamentMatch m in matches)
			{
                // Every match of the user's tier must be full before anyone in that tier starts.
                // After that, the user starts only with no results yet and no need to wait for the
                // opponent.
                if(m.Tier == currentMatch.Tier && !m.IsFull())
				{
					return false;
				}
			}
			
            if(currentMatch.UserShouldWaitForOpponent(user))
				return false;
			
			return currentMatch.UserHasNotPlayedBefore(user);
		}
		
        public abstract void StartMatch(Tournament tournament, TournamentMatch currentUserMatch, int secondsToStart);

		public abstract void UserHasWonMatch(Tournament tournament, TournamentMatch match);

        public abstract void UserHasLostMatch(Tournament tournament, TournamentMatch match);

        public abstract void TournamentEnded(Tournament tournament);

        public abstract int GetSecondsToWaitBeforeStart(int userCurrentMatchTier);

        public abstract bool HasClientReachedTimeout();
	}

}
