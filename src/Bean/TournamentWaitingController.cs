/*
 * Runs the waiting screen before a tournament begins. Initialize subscribes to the next pending
 * tournament of the subclass's type. Each reply stores the tournament and shows newly joined
 * users. While the tournament is pending, it polls again after one second; otherwise, after a
 * delay chosen by the subclass, it passes the tournament to TournamentReady.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

namespace Bean
{
    public abstract class TournamentWaitingController<ScreenType> : DorviLor.ScreenController<ScreenType> where ScreenType : DorviLor.Section
    {
        private List<ActiveUser> _activeUsers = new List<ActiveUser>(8);
        private Tournament _tournament;

        protected TournamentWaitingController()
        { }

        protected List<ActiveUser> activeUsers{ get{ return _activeUsers; } }

		public override void Initialize(DorviLor.Section screen)
		{
			base.Initialize(screen);

            // Traer el siguiente torneo pendiente del tipo actual
            this.GetTournamentAPI().SubscribeToPendingTournamentService(GetTournamentType(), GetTournamentResult);
		}

		private void GetTournamentInfo()
		{
			this.GetTournamentAPI().GetCurrentTournamentInfoService(
                                                _tournament,
                                                this.GetTournamentResult);
		}

        /// <summary>
        /// Any state other than pending stops polling, and the last stored tournament is the one
        /// TournamentReady receives.
        /// </summary>
        private void GetTournamentResult(Tournament tournamentFromServer)
        {
            _tournament = tournamentFromServer;
            AddNewUsers(tournamentFromServer);

            if (_tournament.State.isPending())
			{
                this.GetTimersManager().Wait(TimeSpan.FromMilliseconds(1000), this.GetTournamentInfo);
            }
            else
            {
                this.GetTimersManager().Wait(TimeSpan.FromSeconds(GetSecondsToWaitBeforeSummary()), TournamentReady);
            }
        }

        /// <summary>
        /// Parameterless overload so the timer can call back without arguments.
        /// </summary>
        private void TournamentReady()
        {
            TournamentReady(_tournament);
        }

        public abstract Net.TournamentAPI GetTournamentAPI();
        public abstract BasicTournamentType GetTournamentType();
        public abstract Commons.TimersManager GetTimersManager();
        public abstract int GetSecondsToWaitBeforeSummary();

        /// <summary>
        /// Contains uses ActiveUser.Equals, so a user already shown, matched by app flag,
        /// FacebookId and Id, is not added again.
        /// </summary>
        private void AddNewUsers(Tournament newTournament)
        {
            foreach (ActiveUser au in newTournament.Users)
            {
                if (!_activeUsers.Contains(au))
                {
                    _activeUsers.Add(au);
                    AddUser(au);
                }
            }
        }

        public abstract void AddUser(ActiveUser user);
        public abstract void TournamentReady(Tournament tournament);
    }
}
