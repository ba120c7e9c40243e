// LibreOffice draait één keer per gebruikersprofiel: de tests lopen na elkaar
[assembly: CollectionBehavior(DisableTestParallelization = true)]
