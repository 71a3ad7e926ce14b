// The event delegates of the subscription proxy's asynchronous calls (BelbeTiaSubscriptionServices.cs).
namespace BelbeTia.Core.UserFeatures {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void IGNUserHasFeatureCompletedEventHandler(object sender, IGNUserHasFeatureCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void UserHasFeatureCompletedEventHandler(object sender, UserHasFeatureCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void IGNGetFeaturesCompletedEventHandler(object sender, IGNGetFeaturesCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void GetFeaturesCompletedEventHandler(object sender, GetFeaturesCompletedEventArgs e);
}
