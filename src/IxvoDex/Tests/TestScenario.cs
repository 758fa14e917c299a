using System;
using System.Collections.Generic;
using Bean;
using Net;

namespace IxvoDex.Tests
{
    /// <summary>
    /// A named state of the game that a screen is opened in. The runner sets PrefabPath, the
    /// screen to open, before Prepare.
    /// </summary>
    public abstract class TestScenario<TU> where TU : UserData
    {
        public readonly string Name;

        public string PrefabPath;

        protected TestScenario()
        {
        }

        protected TestScenario(string name)
        {
            Name = name;
        }

        public abstract void Prepare();
    }

    /// <summary>
    /// Built fluently: each ComposeWith adds a step that edits the user and the server parameters,
    /// WithSectionParameters sets what the screen is opened with. Prepare runs the steps in the
    /// order added, then SetUpScenario, and only then asks for the section parameters and opens
    /// the section.
    /// </summary>
    public abstract class TestScenario<TU, TSelf> : TestScenario<TU> where TU : UserData where TSelf : TestScenario<TU, TSelf>
    {
        private readonly List<Action<TU, SharedObject>> _composers = new List<Action<TU, SharedObject>>();

        private Func<object> _sectionParametersFactory;

        protected TestScenario()
        {
        }

        protected TestScenario(string name) : base(name)
        {
        }

        protected abstract TU User { get; }

        protected abstract SharedObject ServerParameters { get; }

        protected abstract void SetUpScenario();

        protected abstract void OpenSection(string prefabPath, object sectionParameters);

        public TSelf ComposeWith(Action<TU, SharedObject> composer)
        {
            _composers.Add(composer);
            return (TSelf)this;
        }

        public TSelf ComposeWith(Action composer)
        {
            return ComposeWith((user, serverParameters) => composer());
        }

        public TSelf WithSectionParameters(Func<object> sectionParametersFactory)
        {
            _sectionParametersFactory = sectionParametersFactory;
            return (TSelf)this;
        }

        public override void Prepare()
        {
            foreach (Action<TU, SharedObject> composer in _composers)
            {
                composer(User, ServerParameters);
            }

            SetUpScenario();

            OpenSection(PrefabPath, _sectionParametersFactory == null ? null : _sectionParametersFactory());
        }
    }
}
