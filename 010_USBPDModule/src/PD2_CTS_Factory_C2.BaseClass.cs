using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq.Expressions;
using System.Windows.Forms;
using SelvaDex;
using BeltaRex;

using AppFrameWork;
using TestCaseHelper;
using Flir.Atlas.Image;


namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2 : TestMethodsHelper
    {

    }
}
