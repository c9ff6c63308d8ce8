/*
 * Tests the file-dialog wrappers. The chosen path is given through the COMDLG32_FILE variable,
 * which is set through libc setenv. A set path fills the file and title buffers for both the open
 * and save dialogs. An empty value makes both calls return false, as a cancel does.
 */
using System.Runtime.InteropServices;
using Xunit;

public class FileDialogTests
{
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    static OpenFileName Dialog()
    {
        // The buffers are filled with null characters to their stated maximum lengths. The filter
        // is a description and a pattern, each ending in a null.
        return new OpenFileName { file = new string('\0', 256), maxFile = 256, fileTitle = new string('\0', 64), maxFileTitle = 64, filter = "Maps\0*.xml\0" };
    }

    [Fact]
    public void DialogsReturnTheChosenFile()
    {
        setenv("COMDLG32_FILE", "/tmp/maps/island.xml", 1);
        var open = Dialog();
        Assert.True(DllTest.GetOpenFileName1(open));
        Assert.Equal("/tmp/maps/island.xml", open.file);
        Assert.Equal("island.xml", open.fileTitle);
        var save = Dialog();
        Assert.True(DllTest.GetSaveFileName1(save));
        Assert.Equal("/tmp/maps/island.xml", save.file);
    }

    [Fact]
    public void CancelReturnsFalse()
    {
        setenv("COMDLG32_FILE", "", 1);
        Assert.False(DllTest.GetOpenFileName1(Dialog()));
        Assert.False(DllTest.GetSaveFileName1(Dialog()));
    }
}
