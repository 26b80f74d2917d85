using SharpGL;
using System.Windows.Forms;
namespace DRAROVIO
{
    internal partial class frmMain : Form
    {
    }
}
