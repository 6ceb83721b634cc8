/*
 * Describes a success-or-error value whose IsOk flag tells callers whether Data or Error holds the
 * meaningful part.
 */
using System;

namespace BraroNia.Services.Core
{
    public interface IResult<T, TE>
    {
        public TE Error { get; set; }
        public T Data { get; set; }
        public bool IsOk();
        public T UnwrapOr(T defaultValue);
        public T Unwrap();
        public IResult<TR, TE> Map<TR>(Func<T, TR> func);
    }
}
