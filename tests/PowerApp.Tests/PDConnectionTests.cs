using System.Collections.Generic;
using PowerApp;
using Xunit;
using S = PowerApp.PDMessageManagement.PDLatestState;

public class PDConnectionTests
{
    // Connect: the port is ready once the contract after the attach ends with PS_RDY.
    [Fact]
    public void ContractAfterAttachIsReady()
    {
        var states = new List<S> { S.ATTACH, S.SOURCE_CAP, S.REQUEST, S.ACCEPT, S.PS_RDY };
        Assert.True(PDMessageManagement.IsDevicePDConnectionReady(states));
        Assert.Equal(S.PS_RDY, PDMessageManagement.GetLatestPDStatus(states));
    }

    // A PS_RDY from before the latest attach does not count.
    [Fact]
    public void ReattachWithoutNewContractIsNotReady()
    {
        var states = new List<S> { S.ATTACH, S.PS_RDY, S.DETACH, S.ATTACH, S.SOURCE_CAP };
        Assert.False(PDMessageManagement.IsDevicePDConnectionReady(states));
    }
}
