using System.CodeDom.Compiler;
using System.ServiceModel;

namespace KNmNcrccBD.ServiceReference {
    
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmNcrccWCF", SessionMode=SessionMode.Required)]
    public interface IKNmNcrccWCF {
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmNcrccWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmNcrccWCF/AS_GetRecordsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmNcrccWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmNcrccWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AS_GetParams", ReplyAction="http://kactus/IKNmNcrccWCF/AS_GetParamsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmNcrccWCF/AS_RowRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AS_Execute", ReplyAction="http://kactus/IKNmNcrccWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/ProgramLogin", ReplyAction="http://kactus/IKNmNcrccWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/Generic", ReplyAction="http://kactus/IKNmNcrccWCF/GenericResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmNcrccWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmNcrccWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmNcrccWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/GenerarRMT", ReplyAction="http://kactus/IKNmNcrccWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmNcrccWCF/AsignaEmpresaResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNcrccWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmNcrccWCF/EjecutarSQLResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
