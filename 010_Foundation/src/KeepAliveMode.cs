/*
 * Two keep-alive modes: SIP is 0 and Register is 1.
 */
using System.CodeDom.Compiler;
using Foundation.Interfaces;

namespace Foundation
{
  public enum  KeepAliveMode
  {
      SIP,
      Register
  }
}
