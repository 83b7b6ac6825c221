using System;
using App.Core;
using Lorvirix.Platform;
using Xunit;

namespace Security.Tests.App
{
    public class MachineTests
    {
        [Fact]
        public void MachineCodesComeFromThisMachineAndStayTheSame()
        {
            var licence = new LicenseCodeObject(Licences.ValidationKey, Licences.Code());

            byte[] full = licence.GetLocalMachineCode(), simplified = Machine.GetLocalMachineCodeSimplified();
            // The instance method and the static method give the same full code, and the
            // simplified code is stable but differs from it.
            Assert.Equal(Machine.GetLocalMachineCode(), full);
            Assert.Equal(simplified, Machine.GetLocalMachineCodeSimplified());
            Assert.NotEqual(full, simplified);
            Assert.True(simplified.Length >= 16);
            // The string form is the full code in Base64.
            Assert.Equal(Convert.ToBase64String(full), ((ILicenseCodeObject)licence).GetLocalMachineCodeAsString());
        }

        [Fact]
        public void ALicenceWithoutAMachineCodeMatchesAnyMachine()
        {
            // A MachineCode field in a refused code is not taken up. With no machine code, any
            // machine matches.
            var licence = new LicenseCodeObject(Licences.ValidationKey, Licences.Code("MachineCode=AAAA"));

            Assert.False(licence.HasMachineCode);
            Assert.True(licence.IsMachineCodeValid());
        }
    }
}
