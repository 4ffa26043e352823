using System.Collections.Generic;


namespace TView
{
    class ComTokenProcessor2n
    {
        private DeviceComVersion2nTokens tokens;

        public List<string> currentTokens;

        public int CurrentLine { get; private set; }
        public int currentTokenCount { get; private set; }

        public ComTokenProcessor2n(DeviceComVersion2nTokens tokens)
        {
            this.tokens = tokens;

            // Starts at -1 so the first NextTokenLine call moves to line 0.
            CurrentLine = -1;
        }

        public void NextTokenLine()
        {
            CurrentLine++;

            // A new list each call, so references kept from an earlier line are not changed.
            currentTokens = new List<string>();

            // Begins at the raw token count and drops one per blank token, so it ends equal to
            // currentTokens.Count if NumTokens matches GetTokens.
            currentTokenCount = tokens.NumTokens(CurrentLine);
            
            foreach(string s in tokens.GetTokens(CurrentLine))
            {
                if (string.IsNullOrWhiteSpace(s))
                {
                    currentTokenCount--;

                }
                else
                {
                    currentTokens.Add(s);
                }
            }


            
        }

    }
}
