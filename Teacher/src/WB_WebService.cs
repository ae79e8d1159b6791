/*
 * Calls the whiteboard SOAP service from the Teacher client. The constructor reads the service
 * address from the executable's configuration, and each method sends its arguments, in order, to
 * the operation of the same name and casts the first value of the reply. The two structs are the
 * reply shapes that XmlSerializer fills. In WB_Struct the arrays run in parallel, with one entry
 * per stroke message.
 */
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Teacher.WB_WebService
{
	/// <summary>
	/// Client of the WB web service (WB_WebService.asmx) that the host serves; its address is the
	/// setting Teacher.WB_WebService.WB_Server in Teacher.exe.config.
	/// </summary>
	[WebServiceBinding(Name="WB_ServerSoap", Namespace=WB_Server.Ns)]
	public class WB_Server : SoapHttpClientProtocol
	{
		public const string Ns = "http://tempuri.org/";

		public WB_Server()
		{
			// OpenExeConfiguration on this assembly's own path reads the config file beside the
			// executable. If the key is absent, the indexer gives null and reading .Value throws,
			// so construction fails.
			this.Url = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location).AppSettings.Settings["Teacher.WB_WebService.WB_Server"].Value;
		}

		[SoapDocumentMethod(Ns+"IntializeWB", RequestNamespace=Ns, ResponseNamespace=Ns)]
		public int IntializeWB(string activator, string wbName)
		{
			// Invoke returns the reply's out values with the return value first, hence [0].
			return (int)this.Invoke("IntializeWB", new object[] {activator, wbName})[0];
		}

		[SoapDocumentMethod(Ns+"JoinWB", RequestNamespace=Ns, ResponseNamespace=Ns)]
		public void JoinWB(int wbID, string member)
		{
			this.Invoke("JoinWB", new object[] {wbID, member});
		}

		[SoapDocumentMethod(Ns+"uploadFigure", RequestNamespace=Ns, ResponseNamespace=Ns)]
		public void uploadFigure(int wbID, int figureIndex, byte[] image)
		{
			this.Invoke("uploadFigure", new object[] {wbID, figureIndex, image});
		}

		[SoapDocumentMethod(Ns+"getNewFigure", RequestNamespace=Ns, ResponseNamespace=Ns)]
		public WBFigure_Struct getNewFigure(int wbID, int Index)
		{
			return (WBFigure_Struct)this.Invoke("getNewFigure", new object[] {wbID, Index})[0];
		}

		[SoapDocumentMethod(Ns+"UpdateWBMsg", RequestNamespace=Ns, ResponseNamespace=Ns)]
		public WB_Struct UpdateWBMsg(int wbID, int wbMsgID)
		{
			return (WB_Struct)this.Invoke("UpdateWBMsg", new object[] {wbID, wbMsgID})[0];
		}

		[SoapDocumentMethod(Ns+"InsertWBMsg", RequestNamespace=Ns, ResponseNamespace=Ns)]
		public void InsertWBMsg(byte[] wbMsg, byte[] wbCol, float width, bool erase, string guid, int wbID)
		{
			this.Invoke("InsertWBMsg", new object[] {wbMsg, wbCol, width, erase, guid, wbID});
		}
	}

	[XmlType(Namespace=WB_Server.Ns)]
	public struct WBFigure_Struct
	{
		public int figureIndex;
		public byte[] image;
	}

	[XmlType(Namespace=WB_Server.Ns)]
	public struct WB_Struct
	{
		public int wbMsgID;
		public byte[][] recData;
		public byte[][] recCol;
		public int[] width;
		public bool[] erase;
		public string[] guid;
	}
}
