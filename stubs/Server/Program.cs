// Stands in for the app's backend and web sites: the entry point (dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080).
Server.StubServer.Create(args).Run();
