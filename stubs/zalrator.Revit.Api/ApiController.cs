/*
 * Stand-in for the maker's licence and sign-in service; this is not the real service. The
 * controller never grants a licence: Check and IsFull always return false. It keeps the address
 * given to UpdateUri, records Finish, and keeps every text passed to Show in Messages while also
 * writing it to the console.
 */
using System;
using System.Collections.Generic;
using zalrator.Revit.Api.Services;

namespace zalrator.Revit.Api
{
    public interface IApiController
    {
        bool Check();
        bool IsFull();
        IFileService GetFileService();
        void Show(string text);
        IApiController UpdateUri(string uri);
        void Finish();
    }

    public class ApiController : IApiController
    {
        private readonly List<string> messages = new List<string>();
        private readonly IFileService fileService = new FileService();

        public string Uri { get; private set; }
        public bool IsFinished { get; private set; }
        public IReadOnlyList<string> Messages => messages;

        /// <summary>
        /// Always false: there is no licence to find.
        /// </summary>
        public bool Check()
        {
            return false;
        }

        /// <summary>
        /// Always false: there is no full licence to find.
        /// </summary>
        public bool IsFull()
        {
            return false;
        }

        public IFileService GetFileService()
        {
            return fileService;
        }

        public void Show(string text)
        {
            messages.Add(text);
            Console.Out.WriteLine(text);
        }

        public IApiController UpdateUri(string uri)
        {
            Uri = uri;
            return this;
        }

        public void Finish()
        {
            IsFinished = true;
        }
    }
}
