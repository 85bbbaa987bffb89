namespace GMWebServer
{
    static class WebErrors
    {
        /// <summary>
        /// The whole reply to a missing file; {0} is the HTML-escaped name.
        /// </summary>
        public const string Error404 =
            "HTTP/1.1 404 Not Found\nContent-Type: text/html\nConnection: close\n\n"
            + "<html><head><title>404 Not Found</title></head>"
            + "<body><h1>Not Found</h1><p>{0} was not found on this server.</p></body></html>";
    }
}
