/*
 * Lists the permission codes that IPermissionEntity pairs with a user and an access level. Each
 * EnumMember value is the text that serializers honouring that attribute write and read instead of
 * the C# member name. Renaming a member therefore leaves the serialized form unchanged, while
 * changing a Value string stops old text from matching.
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum PermissionCode
    {
        [EnumMember(Value = "accueilCarroussel")]
        HomeCarousel = 0,
        [EnumMember(Value = "accueilCotation")]
        HomeCotation,
        [EnumMember(Value = "monCompte")]
        PrivateInfos,
        [EnumMember(Value = "parametres")]
        Settings,
        [EnumMember(Value = "changerExploitation")]
        SwitchFarm,
        [EnumMember(Value = "changerAgri")]
        SwitchFolder,
        [EnumMember(Value = "infoMarche")]
        Market,
        [EnumMember(Value = "cotationListe")]
        QuotationList,
        [EnumMember(Value = "cotationDetail")]
        CotationDetail,
        [EnumMember(Value = "prix")]
        Prices,
        [EnumMember(Value = "contratListe")]
        ContractList,
        [EnumMember(Value = "livraisonListe")]
        DeliveryList,
        [EnumMember(Value = "offreListe")]
        OfferList,
        [EnumMember(Value = "mesDonnees")]
        MyData,
        [EnumMember(Value = "marge")]
        Marging,
        [EnumMember(Value = "operationListe")]
        OperationList,
        [EnumMember(Value = "logs")]
        Logs,
        [EnumMember(Value = "ceretrace")]
        Ceretrace,
        [EnumMember(Value = "userCeretrace")]
        CeretraceUser
    }
}
