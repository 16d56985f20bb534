// Stand-in for the platform's REST API and for the public CEP look-up (ViaCEP), which can't be
// reached here. The panel's services send every request to this program (setting ApiUrl of the
// panel); it answers their routes from in-memory data seeded from dados.json.

ApiSimulada.Servidor.Criar(args).Run();
