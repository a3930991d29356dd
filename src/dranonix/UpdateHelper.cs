using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace dranonix
{
    /// <summary>
    /// 更新类型：可选更新 / 强制更新
    /// </summary>
    enum UpdateKind { Optional, Forced }
}
