/*
 * Carries one untyped connection object in a public, writable field.
 */
using System;

namespace Foundation.Events
{
    public class AddConnectionEvent
    {
        public Object Connection;
    }
}
