/*
 * Implements IResult as Result<T, TE>, whose success flag is private, so within this code only Ok
 * and Map produce a success. A plain new instance counts as an error. Failure pairs an error value
 * with an exception for display. The non-generic Result turns an awaited task into an IResult.
 */
using System;
using System.Threading.Tasks;

namespace BraroNia.Services.Core
{
    public class Result<T, TE> : IResult<T, TE>
    {
        private bool _ok { get; set; } = false;
        public TE Error { get; set; }
        public T Data { get; set; }
        public bool IsOk() => _ok;

        public T UnwrapOr(T defaultValue)
        {
            if (IsOk())
            {
                return Data;
            }

            return defaultValue;
        }

        public T Unwrap()
        {
            if (IsOk())
            {
                return Data;
            }

            // A failure is thrown as a ResultException carrying the error, with the error's
            // ToString as the message.
            throw new ResultException(Error);
        }

        public IResult<TR, TE> Map<TR>(Func<T, TR> func)
        {
            // An error passes through with its Error unchanged and func is never called. On
            // success, func's return becomes Data, so Ok(2).Map(x => x * 10) holds 20.
            if (!IsOk())
            {
                return new Result<TR, TE>
                {
                    _ok = false,
                    Error = Error,
                };
            }
            
            return new Result<TR, TE>()
            {
                _ok = true,
                Data = func(Data),
            };
        }

        public class ResultException : Exception
        {
            public TE Error { get; set; }
            public ResultException(TE error) : base(error.ToString())
            {
                Error = error;
            }
        }

        public static IResult<T, TE> Err(TE error)
        {
            return new Result<T, TE>
            {
                _ok = false,
                Error = error,
            };
        }

        public static IResult<T, TE> Ok(T data)
        {
            return new Result<T, TE>
            {
                _ok = true,
                Data = data,
            };
        }
    }

    public class Failure<T>
    {
        public T Error { get; set; }
        public Exception Exception { get; set; }

        public override string ToString()
        {
            // A null Error prints as "unknown error", and a null Exception adds nothing after the
            // line break, giving "Failure`1: unknown error" followed by CRLF.
            var errString = Error != null ? Error.ToString() : "unknown error";
            var exString = Exception != null ? $"{Exception.Message}\r\n{Exception.StackTrace}" : string.Empty;
            return $"{GetType().Name}: {errString}\r\n{exString}";
        }
    }

    public class Result
    {
        /// <summary>
        /// A TE thrown by the request comes back as an error result; any other exception propagates
        /// to the awaiting caller.
        /// </summary>
        public static async Task<IResult<T, TE>> FromHttpRequest<T, TE>(Task<T> request)
            where T : new()
            where TE : Exception
        {
            try
            {
                // The await sits inside the try so that a TE faulting the task is caught here.
                return Result<T, TE>.Ok(await request);
            }
            catch (TE e)
            {
                return Result<T, TE>.Err(e);
            }
        }
    }
}
