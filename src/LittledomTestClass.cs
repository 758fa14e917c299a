/*
 * Gives section tests a base whose default service response is a timestamped SharedObject built
 * from a new mock user.
 */
using Net;
using DorviLor;
using IxvoDex.Tests;

public abstract class LittledomTestClass<T> : TestClass<UserInfo> where T : ISection
{
    protected LittledomTestClass()
    {
    }

    public SharedObject DefaultServiceResponse()
    {
        return LittledomTestScenario.GetAUserCopyForInventoryUpdate(new UserMock());
    }
}
