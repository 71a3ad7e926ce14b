using System.CodeDom.Compiler;
using System.ComponentModel;

namespace BelbeTia.Presence.DirectedMessaging {
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
	public delegate void GetMembershipCompletedEventHandler(object sender, GetMembershipCompletedEventArgs e);
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
	public delegate void GetMembershipFilteredCompletedEventHandler(object sender, GetMembershipFilteredCompletedEventArgs e);
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
	public delegate void SubscribeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
	public delegate void UnsubscribeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
