// Stand-in for DevExpress.Mvvm document content interfaces (DevExpress MVVM framework): a document's view model is told
// of its owner and asked before the document closes.
using System.ComponentModel;

namespace DevExpress.Mvvm
{
    public interface IDocumentOwner
    {
        void Close(IDocumentContent documentContent, bool force = true);
    }

    public interface IDocumentContent
    {
        IDocumentOwner DocumentOwner { get; set; }
        object Title { get; }
        void OnClose(CancelEventArgs e);
        void OnDestroy();
    }
}
