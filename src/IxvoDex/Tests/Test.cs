/*
 * Pairs a test action with an optional scenario. RunTest prepares the scenario when one is set and
 * then invokes the action, while Name reports the action's method name.
 */
using System;
using Bean;

//NOOPTIMUS - BEGIN
using UnityEngine;
//NOOPTIMUS - END

namespace IxvoDex.Tests
{
	public class Test<TU> where TU :UserData
	{
        TestScenario<TU> _testScenario;
        Action _testAction;

        public string Name
        {
            get { return _testAction.Method.Name; }
        }

        public Test(TestScenario<TU> testScenario, Action testAction)
        {
            _testScenario = testScenario;
            _testAction = testAction;
        }

        public void PrepareScenario()
        {
            if (_testScenario != null)
               _testScenario.Prepare();
        }

        public void RunTest()
        {
            PrepareScenario();
            _testAction();
        }
	}
}
