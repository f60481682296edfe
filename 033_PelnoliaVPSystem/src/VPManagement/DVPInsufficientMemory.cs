/*
 * Handler signature for insufficient-memory notifications, passing a single Boolean flag.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement
{
  public delegate void DVPInsufficientMemory(Boolean critical);
}
