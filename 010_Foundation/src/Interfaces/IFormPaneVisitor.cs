namespace Foundation.Interfaces
{
    // A visitor of IFormPanes must take the following precaution:
    //    1) Don't call anything on the TeltaNexForm that asks for it's Content or anything 
    //       else which might cause an exception or cause the form to shutdown.
    //
    //    2) Don't rely on the generic type of the form matching the .Content type.
    //       This probably only effects TeltaNexFormContent, but for instance a form may 
    //       actually be an TeltaNexForm<PermissionsSettingsViewModel>, but the Content
    //       Property could be casting clear up to an ILiveControl. So all the 
    //       visitor can really count on is ILiveControl, IDrawInvisibleControl
    //       and whatever stuff is laid out in IHProFormBase. Therefore, don't depend
    //       on the content being a particular type, at all. 
    //
    //    3) Visitors should generally operate on forms with IsRecyclable==false, just because
    //       On recyclable Forms, the Content will be null, so they will be ignored.
    public interface IFormPaneVisitor
    {
        /// <summary>
        /// Visits individual form panes. No guarantee is made as to when any of the 
        /// IFormPanes will be visited relative to any of the others.
        /// </summary>
        /// <param name="formPane">Form being visited</param>
        void Visit(IFormPane formPane);
    }
}
