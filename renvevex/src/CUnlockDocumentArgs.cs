/*
 * Carries the document state label passed as arguments when unlocking a document.
 */
using dmsHelper;

namespace renvevex;

internal class CUnlockDocumentArgs : IArguments {
  private string msDocStateLabel = string.Empty;

  public string DocStateLabel {
    get => this.msDocStateLabel;
    set => this.msDocStateLabel = value;
  }
}
