using System;
using System.IO;
using System.Linq;
using WindmillEngine;
using Xunit;

namespace WindmillEngine.Tests
{
    /// <summary>
    /// Every Windmill drives the one native state of the process, so all the jobs stay in this
    /// class, whose tests xunit runs one at a time.
    /// </summary>
    public class WindmillTests
    {
        private readonly Windmill wm = new Windmill();

        [Fact]
        public void ColorPacksArgbAndMasksEachChannel()
        {
            Assert.Equal(unchecked((int)0xFF102030), wm.COLOR(255, 16, 32, 48));
            Assert.Equal(0x0000FF00, wm.COLOR(0, 256, -1, 0));
        }
    }
}
