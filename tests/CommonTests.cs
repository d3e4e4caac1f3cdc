/*
 * Pins how GetVersionNo packs a four-part version into one long used to order upgrades.
 */
using System;
using Xunit;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.Tests
{
    public class CommonTests
    {
        [Fact]
        public void VersionNumbersPackAsTheUpgradeKeys()
        {
            // 1074795659 is 1·2^30 + 1·2^20 + 5·2^10 + 139, so each part gets ten bits and a minor
            // step outranks build and revision 1023.
            Assert.Equal(1074795659L, CommonUtils.GetVersionNo(new Version(1, 1, 5, 139)));
            Assert.True(CommonUtils.GetVersionNo(new Version(1, 2, 0, 0)) > CommonUtils.GetVersionNo(new Version(1, 1, 1023, 1023)));
        }
    }
}
