/*
 * An array editor for design-time property editing that passes all editing to the base
 * ArrayEditor, while keeping its own reference to the collection form it creates.
 */
namespace BelbeTia.Services
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Resources;
  using System.Security.Permissions;
  using System.Windows.Forms;

  using BelbeTia.ServiceSystem;

  public class GameRuleArrayEditor : System.ComponentModel.Design.ArrayEditor
  {
    /// <summary>
    /// Holds the form most recently returned by CreateCollectionForm and stays null until a form is
    /// first created.
    /// </summary>
    CollectionForm collectionForm = null;

    public GameRuleArrayEditor( Type type ) : base( type )
    {
    }

    public override object EditValue( System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value ) 
    {
      return base.EditValue( context, provider, value );
    }

    protected override CollectionForm CreateCollectionForm()
    {
      collectionForm = base.CreateCollectionForm();
      return collectionForm;
    }
  }
}
