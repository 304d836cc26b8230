using System;
using UnityEngine;

// The start: the cross-promotion stand-in on 127.0.0.1, the scene loaded as Unity would load it, then
// one typed line at a time until the input ends.
using (CrossPromotionServer server = new CrossPromotionServer())
{
    ArenaScene.Build(server.url);
    EngineHost.LoadScene();
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        Host.Run(line);
    }
}
