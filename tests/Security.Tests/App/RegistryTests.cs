using System.ComponentModel;
using App.Core;
using Xunit;

namespace Security.Tests.App
{
    public class RegistryTests
    {
        [Fact]
        public void KeysOpenUnderTheirParentAndKeepValuesOfEachKind()
        {
            // This run's path is new, so neither the key nor its parent exists yet.
            string path = Licences.RegistryPath() + @"\Leaf";
            Assert.Equal("Leaf", HandleRegistry.GetKeyName(path));
            Assert.Null(HandleRegistry.FindKey(path));

            // OpenKey on the leaf path gives a handle on its parent. The leaf itself is made below
            // by CreateSubkey.
            using (Handle parent = HandleRegistry.OpenKey(path))
            {
                Assert.Null(parent.OpenSubkey("Leaf", false));
                using (Handle leaf = parent.CreateSubkey("Leaf"))
                {
                    Assert.Null(leaf.GetValue());
                    foreach (object value in new object[] { 42, 7L, "text", new byte[] { 1, 2 } })
                    {
                        // A null name is the key's default value. Each kind round-trips, and int
                        // and long stay apart.
                        leaf.SetValue(null, value);
                        Assert.Equal(value, leaf.GetValue());
                    }
                }

                using (Handle found = HandleRegistry.FindKey(path))
                    Assert.NotNull(found);

                parent.DeleteSubkeyTree("Leaf", false);
                // Deleting a missing key with false is silent. With true it throws Win32Exception
                // code 2, the Windows file-not-found error.
                parent.DeleteSubkeyTree("Leaf", false);
                Assert.Equal(2, Assert.Throws<Win32Exception>(() => parent.DeleteSubkeyTree("Leaf", true)).NativeErrorCode);
            }
        }
    }
}
