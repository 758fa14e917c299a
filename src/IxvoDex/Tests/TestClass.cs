using System.Collections.Generic;
using Bean;

namespace IxvoDex.Tests
{
    /// <summary>
    /// The tests and scenarios of one screen.
    /// </summary>
    public abstract class TestClass<TU> where TU : UserData
    {
        public abstract void RegisterTests(List<Test<TU>> tests);

        public abstract void RegisterScenarios(List<TestScenario<TU>> testScenarios);
    }
}
